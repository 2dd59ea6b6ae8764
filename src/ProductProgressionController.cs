/*
 * Shows a product's progress toward its next power-multiplier level. Setup creates one star per
 * configured level, UpdateUI fills the bar and marks stars, and Clear destroys the stars. Setup
 * must run before UpdateUI or Clear, since it creates the star list.
 */
using System.Collections.Generic;
using System.Linq;

using GarnoNo;

using UnityEngine;
using UnityEngine.UI;

public class ProductProgressionController : RGMonoBehaviour
{
    #region Fields

    [SerializeField] private ProductStar starTemplate;
    [SerializeField] private Image barImage;

    private List<ProductStar> productStars;

    #endregion

    public void Clear()
    {
        foreach (var productStar in productStars)
        {
            DestroyImmediate(productStar.gameObject);
        }
        productStars.Clear();
    }

    public void Setup(IdleProductDetails details)
    {
        productStars = new List<ProductStar>();
        for (var i = 0; i < details.Setup.PowerMultiplierLevels.Count; i++)
        {
            var star = Instantiate(starTemplate, gameObject.transform, false);
            // Stars stack upward 20 units apart starting at y = 30, so the third star (i = 2) sits
            // at 70.
            star.SetRectY(30 + i * 20);
            productStars.Add(star);
        }
    }

    public void UpdateUI(IdleProductDetails details)
    {
        var currentLevel = details.CurrentLevel;
        var targetIndex = details.GetTargetPowerMultiplierIndex();

        var t = 1f;
        if (targetIndex < details.Setup.PowerMultiplierLevels.Count)
        {
            var nextLevel = details.Setup.PowerMultiplierLevels.ElementAt(targetIndex);
            var lastLevel = targetIndex == 0 ? 0 : details.Setup.PowerMultiplierLevels.ElementAt(targetIndex - 1);
            // Progress between the previous and the next threshold maps into 0.11–0.89; for
            // example, thresholds 10 and 20 at level 15 give 0.5, which maps to 0.5. Once every
            // threshold is passed, t stays 1 and the bar is full.
            t = Mathf.Lerp(0.11f, 0.89f, (currentLevel - lastLevel) * 1f / (nextLevel - lastLevel));
        }

        barImage.fillAmount = t;
        for (var i = 0; i < productStars.Count; i++)
        {
            productStars.ElementAt(i).UpdateStar(i < targetIndex);
        }
    }

    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
