/*
 * Shows the selected upgrade's name, description, price and next level, and decides which upgrade
 * button can be used. UpdateUI must run first, as it stores the UpgradeDetails that the highlight
 * methods read. It ends by setting the button state and then starting or stopping a pulsing color
 * on the buttons, depending on whether any button is interactable. Taps leave through OnUpgrade,
 * which gets true for the ad path.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace GarnoNo.Upgrade
{
    public class TabDetail : RGMonoBehaviour
    {
        [SerializeField] private Image tabLine;
        
        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private TextMeshProUGUI typeText;
        [SerializeField] private TextMeshProUGUI typeDescText;
        [SerializeField] private TextMeshProUGUI feeText;

        [SerializeField] private Button upgradeButton;
        [SerializeField] private Button upgradeWithAdButton;

        public UnityAction<TabDetail, bool> OnUpgrade;
        public UnityAction OnWatchRewardedAd;

        /// <summary>
        /// Kept between calls: UpdateUI passes its current value back into ChangeUpgradeButton, so
        /// the ad button survives ordinary refreshes.
        /// </summary>
        public bool WatchAd;

        public UpgradeUserDetail UpgradeDetails{get;set;}

        public void UpdateUI(double currentOwned, UpgradeUserDetail upgradeDetails)
        {
            UpgradeDetails = upgradeDetails;
            tabLine.color = upgradeDetails.Setup.ThemeColor;

            upgradeButton.image.color = upgradeDetails.Setup.ThemeColor;

            typeText.text = string.Format("{0}", upgradeDetails.Setup.Name);
            // The description's format slot receives ten times the current level, e.g. level 3
            // shows 30.
            typeDescText.text = string.Format(upgradeDetails.Setup.Description, upgradeDetails.CurrentLevel * 10);
            feeText.text = string.Format("{0}", upgradeDetails.IsCompleted() ? "-" : upgradeDetails.GetCurrentPrice().AbbrivateNum());

            // Shows the level the next purchase reaches: CurrentLevel 2 reads Level 3; a completed
            // upgrade reads MAX and its fee reads a dash.
            levelText.text = string.Format("{0}", upgradeDetails.IsCompleted() ? "MAX" : "Level " + (upgradeDetails.CurrentLevel + 1));

            ChangeUpgradeButton(WatchAd, currentOwned, upgradeDetails);

            UpdateHighlight();
        }

        /// <summary>
        /// Three states: the ad button alone; the upgrade button enabled when the owned amount
        /// covers the price and the upgrade isn't complete; otherwise the upgrade button visible
        /// but disabled.
        /// </summary>
        public void ChangeUpgradeButton(bool watchAd, double currentOwned, UpgradeUserDetail upgradeDetails)
        {
            WatchAd = watchAd;

            if (WatchAd)
            {
                upgradeButton.interactable = false;
                upgradeButton.gameObject.SetActive(false);
                upgradeWithAdButton.gameObject.SetActive(true);
                upgradeWithAdButton.interactable = true;
            }
            else if (currentOwned >= upgradeDetails.GetCurrentPrice() && !upgradeDetails.IsCompleted())
            {
                upgradeButton.gameObject.SetActive(true);
                upgradeButton.interactable = true;
                upgradeWithAdButton.interactable = false;
                upgradeWithAdButton.gameObject.SetActive(false);
            }
            else
            {
                upgradeButton.gameObject.SetActive(true);
                upgradeButton.interactable = false;
                upgradeWithAdButton.interactable = false;
                upgradeWithAdButton.gameObject.SetActive(false);
            }
        }

        public void OnUpgradeButtonTap()
        {
            if (OnUpgrade != null)
                OnUpgrade(this, false);
        }

        /// <summary>
        /// The rewarded-ad callback runs before OnUpgrade, which receives true to mark the free
        /// upgrade.
        /// </summary>
        public void OnUpgradeWithAdButtonTap()
        {
            if (OnWatchRewardedAd != null)
                OnWatchRewardedAd();

            if (OnUpgrade != null)
                OnUpgrade(this, true);
        }

        public void UpdateHighlight()
        {
            if (upgradeButton.interactable || upgradeWithAdButton.interactable)
                StartHighlight();
            else
                StopHighlight();
        }

        /// <summary>
        /// StopHighlight runs first so a second call doesn't stack another looping tween; the tween
        /// swings between the theme color and its product with HighlightColor, calling UpdateColor
        /// by name on each update.
        /// </summary>
        public void StartHighlight()
        {
            if (!UpgradeDetails.Setup.HighlightEnabled)
                return;

            StopHighlight();

            iTween.ValueTo(gameObject, new System.Collections.Hashtable()
            {
                {"name", "HighlightAnim"},
                {"from", UpgradeDetails.Setup.ThemeColor},
                {"to", UpgradeDetails.Setup.ThemeColor * UpgradeDetails.Setup.HighlightColor},
                {"time", UpgradeDetails.Setup.HighlightSpeed},
                {"easetype", UpgradeDetails.Setup.HighlightEaseType},
                {"looptype", "pingPong"},
                {"onUpdate", "UpdateColor"}
            });
        }

        /// <summary>
        /// Called by the tween through its onUpdate name, not directly.
        /// </summary>
        private void UpdateColor(Color color)
        {
            upgradeButton.image.color = color;

            if (upgradeWithAdButton != null)
            {
                upgradeWithAdButton.image.color = color;
            }
        }

        /// <summary>
        /// Stops the named tween and puts both buttons back on the theme color.
        /// </summary>
        public void StopHighlight()
        {
            if (!UpgradeDetails.Setup.HighlightEnabled)
                return;

            iTween.StopByName(gameObject, "HighlightAnim");
            upgradeButton.image.color = UpgradeDetails.Setup.ThemeColor;
            upgradeWithAdButton.image.color = UpgradeDetails.Setup.ThemeColor;
        }
    }
}
