/*
 * Drains the gold gear fill at 0.4 per scaled second, so a full gear empties in 2.5 s, and passes
 * the fill to the animator every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Popup;

public class SpeedUpHandler : RGMonoBehaviour
{
  [SerializeField] Image goldGear;

  // bar a düşme miktarı
  float speedUpDecelerator = 0.4f;

  public float tapDisappearThreshold = 0.26f;

  public float FillAmount
  {
    get
    {
      return goldGear.fillAmount;
    }
    set
    {
      goldGear.fillAmount = value;
    }
  }

  void Update()
  {
    if (FillAmount > 0)
    {
      speedUpDecelerator = 0.4f;
      FillAmount -= speedUpDecelerator * TimeManager.DeltaTime;
    }

    animator.SetFloat("FillAmount", FillAmount);
  }
}
