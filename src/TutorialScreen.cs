/*
 * Animates one tutorial panel in and out with iTween. Depending on setup, the panel is either a
 * character that slides in with a speech bubble or a single popup, shown over a background image
 * whose alpha is tweened. Show returns how long the entrance takes so TutorialManager can wait
 * before enabling input. Hide runs HideRoutine, which reverses the animations and deactivates the
 * panel when the background fade completes. Every tween sets ignoretimescale, so screens still
 * animate while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreen : GarnoNo.RGMonoBehaviour
{
    [SerializeField] private RectTransform speechContainer;
    [SerializeField] private GameObject theGirl;
    [SerializeField] private RectTransform popup;
    [SerializeField] private Transform popupEntrancePosition;
    [SerializeField] private Image bgWithAlpha;
    [SerializeField] private GameObject[] extraObjects;
    [SerializeField] private Transform theGirlEntrancePosition;
    [SerializeField] private bool popupOnly;

    private Vector3 girlInitialPos;
    private Vector3 popupInitialPos;
    private Color initialBgColor;

    /// <summary>
    /// Tween durations in real seconds.
    /// </summary>
    private float girlAppearTime = 0.5f;
    private float bubbleAppearTime = .2f;
    private float popupAppearTime = .25f;
    private float bgAppearTime = .5f;


    private bool withBackground;

    /// <summary>
    /// Assigning popup forces popupOnly on, and only that mode's start position is recorded; when
    /// popup is unassigned, theGirl must be assigned.
    /// </summary>
    void Awake ()
    {
        if(popup != null)
        {
            popupOnly = true;
            popupInitialPos = popup.position;
        }

        else
        {
            girlInitialPos = theGirl.transform.position;
        }

        initialBgColor = bgWithAlpha.color;
    }

    public float Show(bool withBackground)
    {
        this.withBackground = withBackground;
        gameObject.SetActive(true);
        ShowExtras(true);

        bgWithAlpha.color = initialBgColor;
        
        if(!popupOnly)
        {
            // MoveFrom animates from the entrance point to the current position, so the character
            // is reset first; after a Hide it would still sit at the entrance point.
            theGirl.transform.position = girlInitialPos;
            GarnoNo.iTween.MoveFrom(theGirl, GarnoNo.iTween.Hash("name", "ShowGirl", "position", theGirlEntrancePosition.position, "time", girlAppearTime, "easetype", GarnoNo.iTween.EaseType.easeInSine, "ignoretimescale", true));
        }

        if (!popupOnly)
        {
            speechContainer.localScale = Vector3.one;       
            
            // The bubble starts growing once the character arrives (delay 0.5 s), and the pop
            // sound is scheduled for the same moment.
            GarnoNo.iTween.ScaleFrom(speechContainer.gameObject, GarnoNo.iTween.Hash("name", "ShowSpeech", "scale", Vector3.zero, "time", bubbleAppearTime, "delay", girlAppearTime, "easetype", GarnoNo.iTween.EaseType.easeOutBack, "ignoretimescale", true));
            Invoke("PlayPopSound", girlAppearTime);
        }

        if(popupOnly)
        {
            popup.position = popupInitialPos;
            GarnoNo.iTween.MoveFrom(popup.gameObject, GarnoNo.iTween.Hash("name", "ShowPopup", "position", popupEntrancePosition.position, "time", popupAppearTime, "easetype", GarnoNo.iTween.EaseType.easeOutBack, "ignoretimescale", true));
            PlayPopSound();
        }        

        bgWithAlpha.gameObject.SetActive(true);
        // Fades alpha from 0 to 0.5 with a background, or holds it at 0 without one; OnTweenUpdate
        // writes each value.
        GarnoNo.iTween.ValueTo(bgWithAlpha.gameObject, GarnoNo.iTween.Hash("name", "ShowBg", "from", 0f, "to", withBackground ? 0.5f : 0f, "time", bgAppearTime, "onupdatetarget", gameObject, "onupdate", "OnTweenUpdate", "ignoretimescale", true));

        // Reports 0.5 + 0.2 = 0.7 s, the character-and-bubble entrance, for either mode.
        return girlAppearTime + bubbleAppearTime;
    }

    public float Hide()
    {
        StartCoroutine(HideRoutine());
        // Reports 0.5 + 0.2 + 0.5 = 1.2 s.
        return girlAppearTime + bubbleAppearTime + bgAppearTime;
    }

    private IEnumerator HideRoutine()
    {
        // Stops tweens on this object and its children first, so a hide started during the
        // entrance does not run against the show tweens.
        GarnoNo.iTween.Stop(gameObject, true);
        yield return new WaitForSecondsRealtime(.05f);

        

        ShowExtras(false);

        if (!popupOnly)
        {
            GarnoNo.iTween.ScaleTo(speechContainer.gameObject, GarnoNo.iTween.Hash("name", "HideSpeech", "scale", Vector3.zero, "time", bubbleAppearTime, "easetype", GarnoNo.iTween.EaseType.easeInBack, "ignoretimescale", true));
        }
        if (!popupOnly)
        {
            GarnoNo.iTween.MoveTo(theGirl, GarnoNo.iTween.Hash("name", "HideGirl", "position", theGirlEntrancePosition.position, "time", girlAppearTime, "delay", bubbleAppearTime, "easetype", GarnoNo.iTween.EaseType.easeInSine, "ignoretimescale", true));
        }
        if (popupOnly)
        {
            GarnoNo.iTween.MoveTo(popup.gameObject, GarnoNo.iTween.Hash("name", "HidePopup", "position", popupEntrancePosition.position, "time", popupAppearTime, "easetype", GarnoNo.iTween.EaseType.easeInBack, "ignoretimescale", true));
        }
        // For character screens the fade-out waits 0.7 s for the bubble and character to leave;
        // popups fade at once. Completion calls OnHideComplete.
        GarnoNo.iTween.ValueTo(bgWithAlpha.gameObject, GarnoNo.iTween.Hash("name", "HideBg", "from", withBackground ? 0.5f : 0f, "to", 0f, "time", bgAppearTime, "delay", popupOnly ? 0f : girlAppearTime + bubbleAppearTime, "onupdatetarget", gameObject, "onupdate", "OnTweenUpdate", "oncompletetarget", gameObject, "oncomplete", "OnHideComplete", "ignoretimescale", true));
    }

    private void OnTweenUpdate(float alpha)
    {
        Color c = bgWithAlpha.color;
        c.a = alpha;
        bgWithAlpha.color = c;
    }

    /// <summary>
    /// Deactivates both the panel and the background, which Show activates separately.
    /// </summary>
    private void OnHideComplete()
    {
        gameObject.SetActive(false);
        bgWithAlpha.gameObject.SetActive(false);
    }

    private void ShowExtras(bool show)
    {
        foreach(GameObject extraObject in extraObjects)
        {
            extraObject.SetActive(show);
        }
    }

    private void PlayPopSound()
    {
        SoundManager.PlaySound(AudioTypes.Popup, 1);
    }
}
