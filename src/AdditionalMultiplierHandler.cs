/*
 * Component whose Init takes a double amount and does no work with it.
 */
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;

public class AdditionalMultiplierHandler : RGMonoBehaviour
{
    public void Init(double amount)
    {
        //nothing to do
    }
}
