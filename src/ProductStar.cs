/*
 * A UI star that switches between a filled and an empty sprite and can be moved vertically; image
 * and rectTransform are inherited members.
 */
using GarnoNo;

using UnityEngine;
using UnityEngine.UI;

public class ProductStar : RGMonoBehaviour
{
    [SerializeField] private Sprite starFillSprite;
    [SerializeField] private Sprite starEmptySprite;

    public void UpdateStar(bool isCompleted)
    {
        image.sprite = isCompleted ? starFillSprite : starEmptySprite;
    }

    public void SetRectY(float y)
    {
        // Only y changes; the anchored x is kept.
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
    }
}
