/*
 * Market row for one booster that shows its image, description and duration and picks an Active,
 * Ready or Inactive state for the animator. The state comes from the booster's remaining time and
 * whether a rewarded video is loaded. It is rechecked every 30 frames, while the countdown text
 * updates every frame. Activation subscribes to the video's reward and close events, and the close
 * path adds time, refreshes the row and unsubscribes. During the Frenzy tutorial step the video is
 * skipped and the reward is granted at once.
 */
using System;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BoosterItem : MarketItem
{
    #region Members

    [SerializeField] private Image boosterImage;
    [SerializeField] private TextMeshProUGUI boosterText;
    [SerializeField] private TextMeshProUGUI timeLeftText;
    [SerializeField] private TextMeshProUGUI readyTimeAddText;
    [SerializeField] private TextMeshProUGUI activeTimeAddText;
    [SerializeField] private Button activeBoosterButton;
    [SerializeField] private Button readyBoosterButton;
    [ReadOnly] [SerializeField] private IdleBoosterDetails details;
    [ReadOnly] [SerializeField] private BoosterState state = BoosterState.Inactive;

    private bool isInitialStateChange = true;
    /// <summary>
    /// Together with isInitialStateChange, makes the first UpdateState push a state to the
    /// animator.
    /// </summary>
    private BoosterState previousState = BoosterState.Active;
    private bool isRewarded;
    private bool isEventsAdded;
    private bool isInitialized;
    /// <summary>
    /// Set through LockStateChange; while true, UpdateState leaves the state untouched.
    /// </summary>
    private bool dontChangeStateDuringTutorial =false;

    #endregion

    #region Properties

    public Button ActiveBoosterButton
    {
        get { return activeBoosterButton; }
    }

    public Button ReadyBoosterButton
    {
        get { return readyBoosterButton; }
    }

    public IdleBoosterDetails Details
    {
        get { return details; }
        set { details = value; }
    }

    private bool isBoostAvailable
    {
        get { return AdsManager.Instance.HasRewardedVideo(); }
    }

    public bool IsActive
    {
        get { return Details.IsActive; }
    }

    #endregion

    #region Methods

    private BoosterMarketHandler handler;
    
    public void Init(IdleBoosterDetails detailsParam,BoosterMarketHandler handler)
    {
        this.handler = handler;
        Details = detailsParam;
        UpdateUI();
        isInitialized = true;
    }

    public override void UpdateUI()
    {
        boosterImage.sprite = Details.Setup.Image;
        boosterText.text = Details.Setup.Description;
        // Example: TimeAdd 3725 splits into 1 hour, 2 min and 5 sec, while 7200 gives "2 hours"
        // with the minute and second parts emptied.
        int hour = Details.Setup.TimeAdd / 3600;
        int minute = (Details.Setup.TimeAdd % 3600) / 60;
        int second = Details.Setup.TimeAdd % 60;
        string hour_text = string.Format("{0} hour", hour);
        string min_text = string.Format("{0} min. ", minute);
        string sec_text = string.Format("{0} sec. ", second);
        if (minute == 0)
            min_text = string.Empty;
        if (second == 0)
            sec_text = string.Empty;
        if (hour == 0)
            hour_text = string.Empty;
        else if (hour == 1)
            hour_text = string.Format("{0} hour", hour);
        else if (hour > 1)
            hour_text = string.Format("{0} hours", hour);
        readyTimeAddText.text = string.Format("{0}{1}{2}", hour_text, min_text, sec_text);
        activeTimeAddText.text = string.Format("+{0}{1}{2}", hour_text, min_text, sec_text);
        UpdateState();
    }

    public override void UpdateState()
    {
        if (dontChangeStateDuringTutorial)
        {
            return;
        }
        
        if (IsActive)
        {
            state = BoosterState.Active;
        }
        else if (state != BoosterState.Inactive || isInitialStateChange)
        {
            if (isBoostAvailable)
            {
                state = BoosterState.Ready;
            }
            else
            {
                state = BoosterState.Inactive;
            }
        }
        else
        {
            state = BoosterState.Inactive;
        }

        // The animator is touched only on a change, so the 30-frame poll does not retrigger the
        // transition.
        if (previousState != state || isInitialStateChange)
        {
            isInitialStateChange = false;
            previousState = state;
            UpdateButton();
        }
    }

    private void UpdateButton()
    {
        // The State integer follows the BoosterState enum order.
        animator.SetInteger("State", (int) state);
        animator.SetTrigger("OnStateChange");
    }

    private void OnEnable()
    {
        if (isInitialized)
        {
            RefreshUI();
        }
    }

    public void RefreshUI()
    {
        // Resetting to Inactive with the initial flag set reruns the Ready check and updates the
        // animator even when the state comes out unchanged.
        isInitialStateChange = true;
        state = BoosterState.Inactive;
        UpdateState();
    }

    private void Update()
    {
        TimeSpan left = Details.TimeLeftFrom(DateTime.UtcNow);
        timeLeftText.text = left.TimeFormat();
        // The full state check runs only every 30th frame.
        if ((Time.frameCount % 30) == 0)
            UpdateState();
    }

    public void ActivatePowerUp()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick);
        if (TutorialManager.CurrentTutorialStep == TutorialStep.Frenzy)
        {
            SoundManager.PlaySound(AudioTypes.Booster);
            isRewarded = true;
            OperateAfterVideoWatch();
            return;
        }
        if (!isBoostAvailable || !AdsManager.Instance.HasRewardedVideo())
            return;
        
        // The handlers stay subscribed until RemoveEvents runs from OperateAfterVideoWatch or
        // OnDisable, and isEventsAdded keeps a second removal from happening.
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        AdsManager.Instance.ShowRewardBasedVideo();
        isEventsAdded = true;
        isRewarded = false;
    }

    private void OnRewardedVideoReceivedReward(string adUnit, string key, float value)
    {
        SoundManager.PlaySound(AudioTypes.Booster);
        isRewarded = true;
    }

    private void OnRewardedVideoClosed(string adUnit)
    {
        if (isRewarded)
            OperateAfterVideoWatch();
        else
            Invoke("OperateAfterVideoWatch", 2f);
    }

    private void OperateAfterVideoWatch()
    {
        // Does nothing while hidden; in that case OnDisable has already removed the events.
        if (!gameObject.activeInHierarchy)
            return;
        
        if (isRewarded)
            AddTime();
        isRewarded = false;
        RefreshUI();
        RemoveEvents();
    }

    private void AddTime()
    {
        // Example: with 100 s left and TimeAdd 300, the stamp moves 300 s later, leaving 400 s. An
        // expired booster restarts from now with 300 s.
        if (IsActive)
        {
            Details.timestamp = Details.timestamp.AddSeconds(Details.Setup.TimeAdd);
        }
        else
        {
            Details.timestamp = DateTime.UtcNow;
        }
    }

    private void RemoveEvents()
    {
        if (!isEventsAdded)
            return;
        isEventsAdded = false;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }


    /// <summary>
    /// While locked, UpdateState returns at once, so the current animator state stays as it is.
    /// </summary>
    public void LockStateChange(bool isLocked)
    {
        dontChangeStateDuringTutorial = isLocked;
    }
    
    #endregion
}
