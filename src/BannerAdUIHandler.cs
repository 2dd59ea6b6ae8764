/*
 * Grows this element's height by SizeDifference once, when Start runs.
 */
using GarnoNo;
using UnityEngine;

public class BannerAdUIHandler : RGMonoBehaviour
{
    public float SizeDifference = 110f;

    void Start()
    {
        this.rectTransform.sizeDelta += new Vector2(0, SizeDifference);
    }
}
