/*
 * A single tab button in the upgrade panel. CompleteSetup stores the upgrade setup and must run
 * before the highlight methods, which read it. TabChanged raises the selected tab to 96 units
 * high, lowers the others to 86, dims inactive icons and blocks input on the active tab.
 * Highlights pulse the tab image and show the notification icon.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GarnoNo.Upgrade
{
    public class TabItem : RGMonoBehaviour
    {
        [SerializeField] private Image tabImage;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private GameObject notificationIcon;

        public UnityAction<TabItem> onTabChange;

        private UpgradeInfo setupDetails;
        /// <summary>
        /// A disabled tab ignores taps.
        /// </summary>
        public bool IsDisabled;

        public bool IsActiveTab{get;set;}

        /// <summary>
        /// Position among the handler's tabs; TabChanged compares it with the selected index.
        /// </summary>
        public int Index{get;set;}

        public void CompleteSetup(UpgradeInfo setupDetails)
        {
            this.setupDetails = setupDetails;
            image.color = setupDetails.ThemeColor;
            tabImage.sprite = setupDetails.TabIcon;
        }

        public void TabChanged(int currentTab = 0, bool withAnimation = true)
        {
            IsActiveTab = currentTab == Index;
            // Inactive icons drop to 70% opacity.
            tabImage.color = tabImage.color.ChangeAlpha(IsActiveTab ? 1f : 0.7f);

            if (withAnimation)
            {
                iTween.StopByName(gameObject, "TabChangeAnimation");
                iTween.ValueTo(gameObject, new System.Collections.Hashtable()
                {
                    {"name", "TabChangeAnimation"},
                    {"from", rectTransform.sizeDelta.y},
                    {"to", IsActiveTab ? 96f : 86f},
                    {"time", 0.1f},
                    {"easetype", IsActiveTab ? iTween.EaseType.easeInSine : iTween.EaseType.easeOutSine},
                    {"onUpdate", "OnTabChangeAnimation"}
                });
            }
            else
            {
                OnTabChangeAnimation(IsActiveTab ? 96f : 86f);
            }

            // The active tab takes no input, so it can't be selected again.
            canvasGroup.interactable = !IsActiveTab;
        }

        public void OnTabChangeAnimation(float newValue)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, newValue);
        }

        /// <summary>
        /// Only inactive tabs are highlighted; the active one is stopped even when its upgrade is
        /// affordable.
        /// </summary>
        public void UpdateHighlight(bool canHighlight)
        {
            if (!IsActiveTab && canHighlight)
                StartHighlight();
            else
                StopHighlight();
        }

        /// <summary>
        /// Stopping first resets the image to the theme color, so the tween starts from it.
        /// Example: theme (1, 0.5, 0) with the default HighlightColor of 0.8 pulses to (0.8, 0.4,
        /// 0).
        /// </summary>
        public void StartHighlight()
        {
            if (!setupDetails.HighlightEnabled)
                return;

            StopHighlight();


            iTween.ValueTo(gameObject, new System.Collections.Hashtable()
            {
                {"name", "HighlightAnim"},
                {"from", image.color},
                {"to", image.color * setupDetails.HighlightColor},
                {"time", setupDetails.HighlightSpeed},
                {"easetype", setupDetails.HighlightEaseType},
                {"looptype", "pingPong"},
                {"onUpdate", "UpdateColor"}
            });

            notificationIcon.SetActive(true);
        }

        private void UpdateColor(Color color)
        {
            image.color = color;
        }

        public void StopHighlight()
        {
            if (!setupDetails.HighlightEnabled)
                return;

            iTween.StopByName(gameObject, "HighlightAnim");
            image.color = setupDetails.ThemeColor;

            notificationIcon.SetActive(false);
        }

        /// <summary>
        /// Tapping the active tab or a disabled tab does nothing.
        /// </summary>
        public void OnTabTap()
        {
            if (!IsActiveTab && !IsDisabled)
                onTabChange.Invoke(this);
        }

        public int GetId()
        {
            return setupDetails.Id;
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }
    }
}
