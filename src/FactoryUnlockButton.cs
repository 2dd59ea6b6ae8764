using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attached to unlock buttons and Blueprint. Checks if unlock button should be clickable
/// = if current level is enough to unlock a Factory &lt; levels are Level Manager - Levels&gt;
/// + if current money is enough &lt; prices are in Factory &lt; variable: Unlock Price &gt;&gt;
/// When player has enough level but not enough money, the button is shown as not clickable. 
/// Similar situation also applies vice versa. It becomes clickable when both money AND level is enough
/// </summary>
public class FactoryUnlockButton : RGMonoBehaviour
{
    [SerializeField] private Button unlockButton;
    [SerializeField] private Factory factory = default;
    [SerializeField] private TextMeshProUGUI unlockButtonText = default;
    [SerializeField] private TextMeshProUGUI reachLevelText = default;

    private bool previousLevelReq = default;
    private bool previousPriceReq = default;

    private bool isFirstCheck = true;

    private string secondMachineName = "Hammer Machine";
    private string thirdMachineName = "Twin Press";

    private void Start()
    {

        // Subscribing before the first check lets later currency and level changes re-run it.
        IDUserDataManager.Instance.OnCurrencyUpdate += CheckUnlockAvailable;
        LevelManager.Instance.OnLevelUp += CheckUnlockAvailable;
        CheckUnlockAvailable();
    }

    private void Update()
    {
    }

    private void CheckUnlockAvailable()
    {
        CheckUnlockAvailable(IDUserDataManager.Instance.Currency);
    }

    private void CheckUnlockAvailable(double currentCurrency)
    {
        int currentLevel = LevelManager.Instance.CurrentLevel;
        int requiredLevel = factory.RequiredLevel;

        double requiredPrice = factory.UnlockPrice;

        bool levelRequirement = currentLevel >= requiredLevel;
        bool priceRequirement = currentCurrency >= requiredPrice;

        // The first pass always redraws; previous flags default to false, so without isFirstCheck
        // a player short on both level and money would never get the button or text set up.
        if (isFirstCheck || levelRequirement != previousLevelReq || priceRequirement != previousPriceReq)
        {
            isFirstCheck = false;

            if (!levelRequirement)
            {
                unlockButton.gameObject.SetActive(false);
                reachLevelText.gameObject.SetActive(true);

                string factoryNameText = "Machine";

                // Floor 1 shows the second machine's name and floor 2 the third; any other floor
                // keeps the generic "Machine".
                switch (factory.FloorNumber)
                {
                    case 1:
                        factoryNameText = secondMachineName;
                        break;
                    case 2:
                        factoryNameText = thirdMachineName;
                        break;
                }

                reachLevelText.text = string.Format("Reach Level {0} to unlock \n {1}",
                    requiredLevel, factoryNameText);
            }

            else
            {
                unlockButton.gameObject.SetActive(true);
                reachLevelText.gameObject.SetActive(false);
                // The price label is only written once the level is reached.
                unlockButtonText.text = string.Format("${0}", requiredPrice.AbbrivateNum());
            }

            // Applied in both branches; without the level the button is hidden anyway, and without
            // the money it shows but cannot be pressed.
            unlockButton.interactable = levelRequirement && priceRequirement;
        }
      
    }

    public void OnUnlockButtonClick()
    {
        // No funds check here; this relies on the button being interactable only when both level
        // and price requirements held at the last redraw.
        IDUserDataManager.Instance.VisibleCurrency -= factory.UnlockPrice;
        IDUserDataManager.Instance.Currency -= factory.UnlockPrice;

        factory.OnUnlockButtonClick();
    }

}
