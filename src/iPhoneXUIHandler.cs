/*
 * On devices where IsIPhoneX is true, raises this RectTransform by offset when offsetOnly is set,
 * or otherwise adds SizeDifference to its height. Other devices are left unchanged.
 */
using UnityEngine;

public class IPhoneXUIHandler : GarnoNo.RGMonoBehaviour
{
    public bool offsetOnly;
    public float SizeDifference = 70;
    [SerializeField] private float offset = 70;

    void Awake()
    {
        if (GarnoNo.Helper.IsIPhoneX)
        {
            if (offsetOnly)
            {
                Vector2 position = rectTransform.anchoredPosition;
                position.y += offset;
                rectTransform.anchoredPosition = position;
            }
            else
            {
                rectTransform.sizeDelta += new Vector2(0, SizeDifference);
            }
        }
    }
}
