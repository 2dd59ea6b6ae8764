/*
 * Keeps the operator icon in step with the machine speed upgrade of the target floor: its sprites,
 * its level label, and a badge shown when that upgrade is affordable on an unlocked factory. Start
 * subscribes to floor, speed upgrade and currency events. A floor change runs a flip animation
 * that swaps the content while the icon is turned edge-on.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using GarnoNo;



public class OperatorIconHandler : RGMonoBehaviour
{
    [SerializeField] private Sprite operatorDisableSprite;
    [SerializeField] private Sprite operatorBackgroundSprite;
    [SerializeField] private Sprite[] operatorFactoryImages;

    [SerializeField] private Image operatorImage;
    [SerializeField] private Image operatorIcon;

    [SerializeField] private TextMeshProUGUI levelText;

    [SerializeField] private ParticleSystem upgradeParticle;

    [SerializeField] private NotificationIcon notification;

    private void Start()
    {
        FactoryManager.Instance.OnFloorChange += OnFloorChange;
        FactoryManager.Instance.OnMachineSpeedUpgrade += UpdateOperator;

        // UpdateOperator also plays the upgrade particle, so it plays once at startup too.
        UpdateOperator();

        IDUserDataManager.Instance.OnCurrencyUpdate += UpdateNotification;
        UpdateNotification();
    }

    void UpdateOperator()
    {
        var activeFloor = FactoryManager.Instance.TargetFloor;

        UpdateSprite(activeFloor);
        UpdateText(activeFloor);

        upgradeParticle.Play();
    }

    /// <summary>
    /// The amount is ignored. The default lets Start and SwapAnimation call this without an
    /// argument while it still fits the currency event.
    /// </summary>
    void UpdateNotification(double curr = 0)
    {
        var canAfford = MarketManager.Instance.CanAffordMachineUpgrade(MachineUpgradeTypes.MachineSpeed, FactoryManager.Instance.TargetFloor);

        if (canAfford && FactoryManager.Instance.ActiveFactory.IsFactoryUnlocked)
            notification.Activate();
        else
            notification.Deactivate();
    }

    void OnFloorChange(int floor)
    {
        StartCoroutine(SwapAnimation(floor));
    }

    void UpdateText(int floor)
    {
        var operatorLevel = GetCurrentLevel(floor);

        if (operatorLevel > 0)
        {
            levelText.gameObject.SetActive(true);
            // The label shows one above the stored level, so CurrentLevel 2 shows L3; at level 0
            // the label is hidden.
            levelText.text = $"L{operatorLevel+1}";
        }
        else
        {
            levelText.gameObject.SetActive(false);
        }
    }

    void UpdateSprite(int floor)
    {
        var operatorLevel = GetCurrentLevel(floor);

        if (operatorLevel > 0)
        {
            operatorImage.gameObject.SetActive(true);
            // operatorFactoryImages is indexed by floor number, so it needs an entry for each
            // floor whose level can pass 0.
            operatorImage.sprite = operatorFactoryImages[floor];
            operatorIcon.sprite = operatorBackgroundSprite;
        }
        else
        {
            operatorImage.gameObject.SetActive(false);
            operatorIcon.sprite = operatorDisableSprite;
        }
    }

    /// <summary>
    /// Turns the icon from 0 to 90 degrees about Y while scaling it to 1.2 over 0.25 s. It swaps
    /// sprite, text and badge while edge-on, then turns back to 0 and scale 1 over another 0.25 s.
    /// </summary>
    IEnumerator SwapAnimation(int floor)
    {
        float timer = 0;
        float animTime = .5f;
        float rotationAngle = 90;
        float scale = 1.2f;

        while (timer < animTime * .5f)
        {
            timer += TimeManager.DeltaTime;

            var t = timer / (animTime * .5f);

            var rotateEaseT = Ease.EaseInBack(0, 1, t);
            var scaleEaseT = Ease.EaseOutSine(0, 1, t);

            // Back easing goes outside 0..1, so the angle is lerped unclamped while the scale uses
            // the clamped Lerp.
            var angle = Mathf.LerpUnclamped(0, rotationAngle, rotateEaseT);

            transform.localRotation = Quaternion.Euler(0, angle, 0);
            transform.localScale = Vector3.one * Mathf.Lerp(1, scale, scaleEaseT);

            yield return null;
        }

        // Exact midpoint values are set because timer usually overshoots on the last frame.
        transform.localRotation = Quaternion.Euler(0, rotationAngle, 0);
        transform.localScale = Vector3.one * scale;

        timer = 0;

        UpdateSprite(floor);
        UpdateText(floor);
        UpdateNotification();

        // Stopping and clearing removes any upgrade particles still showing from the previous
        // floor.
        upgradeParticle.Stop();
        upgradeParticle.Clear();

        while (timer < animTime * .5f)
        {
            timer += TimeManager.DeltaTime;

            var t = timer / (animTime * .5f);

            var rotateEaseT = Ease.EaseOutBack(0, 1, t);
            var scaleEaseT = Ease.EaseInSine(0, 1, t);

            var angle = Mathf.LerpUnclamped(rotationAngle, 0, rotateEaseT);

            transform.localRotation = Quaternion.Euler(0, angle, 0);
            transform.localScale = Vector3.one * Mathf.Lerp(scale, 1, scaleEaseT);

            yield return null;
        }

        // Restores the resting rotation and scale exactly after the overshooting final frame.
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        transform.localScale = Vector3.one;
    }

    int GetCurrentLevel(int floor)
    {
        var speedUpgrade = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, floor);
        
        return speedUpgrade.CurrentLevel;
    }
}
