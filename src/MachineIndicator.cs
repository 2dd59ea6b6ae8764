/*
 * Shows a gauge that decays by 0.4 per second of TimeManager's delta time while it is above 0.
 * Setting FillAmount maps the value onto the fill image, the arrow angle and the background alpha.
 * Values over 0.98 start a 0.15 s shake.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class MachineIndicator : RGMonoBehaviour
{
    private float fillAmount;

    public float FillAmount
    {
        get => fillAmount;
        set
        {
            // Capped at 1.2, so values between 1 and 1.2 still grow the fill (up to 0.9). The
            // arrow (120° to −120°) and the background alpha stop changing at 1.
            fillAmount = Mathf.Min(value, 1.2f);
            fillImage.fillAmount = (Mathf.Lerp(0.1f, 0.9f, fillAmount));

            arrow.transform.rotation =
                Quaternion.Euler(0, 0,
                    (Mathf.Lerp(120, -120, Mathf.Min(fillAmount, 1))));

            lightedBackground.color = lightedBackground.color.ChangeAlpha(
                Mathf.Lerp(0, 1, Mathf.Min(fillAmount, 1)));

            if (fillAmount > 0.98)
            {
                shake.shakeDuration = 0.15f;
            }
        }
    }

    [SerializeField] private Image fillImage;
    [SerializeField] private Image arrow;
    [SerializeField] private Image lightedBackground;
    [SerializeField] private Shake shake;

    float speedUpDecelerator = 0.4f;

    public float tapDisappearThreshold = 0.26f;
    private void Start()
    {
        FillAmount = 0;
    }

    void Update()
    {
        if (FillAmount > 0)
        {
            speedUpDecelerator = 0.4f;
            FillAmount -= speedUpDecelerator * TimeManager.DeltaTime;
        }
    }
}
