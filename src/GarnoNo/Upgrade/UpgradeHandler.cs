/*
 * Builds the upgrade panel's tabs and keeps them, and the shared detail panel, in step with the
 * owned currency. Awake creates one TabItem per UpgradeManager entry, in list order, and restores
 * the tab saved in PlayerPrefs. Currency changes, tab changes and re-enabling all refresh the
 * detail panel and each tab's highlight. Upgrade taps from the detail panel are passed on with the
 * selected upgrade's id, and a chosen tab can be marked to show the ad upgrade button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using System.Linq;

namespace GarnoNo.Upgrade
{
    public class UpgradeHandler : RGMonoBehaviour
    {
        /// <summary>
        /// Changes smaller than 0.1 are ignored: 100.05 after 100 leaves the UI as it was, while
        /// 100.2 refreshes it.
        /// </summary>
        public double OwnedAmount 
        {
            get
            {
                return ownedAmount;
            }
            set
            {
                if (Math.Abs(ownedAmount - value) < 0.1)
                    return;

                ownedAmount = value;
                // While inactive the UI is not refreshed; OnEnable reselects the saved tab and
                // refreshes the highlights when the panel comes back.
                if (gameObject.activeInHierarchy)
                    CurrencyUpdated();
            }
        }
        public int TabCount 
        {
            get
            {
                return tabList.Count;
            }
        }

        [SerializeField] private TabDetail tabDetail;
        [SerializeField] private GameObject tabObject;
        [SerializeField] private Transform tabParent;

        public UnityAction<int, bool> OnUpgrade;
        public UnityAction<int> OnTabChange;
        public UnityAction OnWatchRewarded;

        /// <summary>
        /// PlayerPrefs key under which the selected tab index is kept across sessions.
        /// </summary>
        private static string lastTabKey = "LastTabIndexKey";

        private double ownedAmount;
        private int lastSelectedIndex;

        private List<TabItem> tabList;

        private bool isTutorial;
        /// <summary>
        /// Index of the tab whose detail panel shows the ad upgrade button; -1 means none.
        /// </summary>
        private int tabIndexWithFreeUpgradeBtn = -1;

        private void Awake()
        {
            tabList = new List<TabItem>();

            foreach (UpgradeUserDetail item in MonoSingleton<UpgradeManager>.Instance.UpgradeInfo)
            {
                item.Init();
                
                TabItem tabItem = Instantiate(tabObject).GetComponent<TabItem>();
                tabItem.transform.SetParent(tabParent, false);
                tabItem.onTabChange += OnTabChangeEvent;
                tabItem.transform.localScale = Vector3.one;
                // The tab index equals the entry's position in UpgradeInfo, which CurrencyUpdated
                // and the detail lookups depend on.
                tabItem.Index = tabList.Count;
                
                tabItem.CompleteSetup(item.Setup);
                tabList.Add(tabItem);
            }
            
            // Restores the tab chosen in an earlier session, defaulting to the first.
            lastSelectedIndex = PlayerPrefs.GetInt(lastTabKey, 0);
            
            ChangeTabManually(lastSelectedIndex);
            CurrencyUpdated();
        }

        /// <summary>
        /// The detail panel's events are hooked in Start, which Unity runs after Awake has built
        /// the tabs.
        /// </summary>
        private void Start()
        {
            tabDetail.OnUpgrade += OnUpgradeItem;
            tabDetail.OnWatchRewardedAd += OnWatchRewarded;
        }

        /// <summary>
        /// Refreshes the detail panel, then highlights each tab whose upgrade is affordable and not
        /// complete, walking tabs and UpgradeInfo in parallel.
        /// </summary>
        public void CurrencyUpdated()
        {
            UpdateTabDetailPanel();

            int index = 0;
            foreach (TabItem item in tabList)
            {
                UpgradeUserDetail detail = MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[index];
                item.UpdateHighlight(detail.GetCurrentPrice() <= OwnedAmount && !detail.IsCompleted());
                index++;
            }
        }

        /// <summary>
        /// Reapplies the saved tab without animation each time the panel is enabled.
        /// </summary>
        public void OnEnable()
        {            
            lastSelectedIndex = PlayerPrefs.GetInt(lastTabKey, 0);
            ChangeTabManually(lastSelectedIndex);
            CurrencyUpdated();
        }

        public void ChangeTabManually(int index)
        {
            foreach (TabItem item in tabList)
            {
                item.TabChanged(index, false);
            }
            UpdateTabDetailPanel();
        }

        /// <summary>
        /// Saves the choice, animates every tab and recomputes highlights; the ad button is shown
        /// only if the chosen tab is the one recorded in tabIndexWithFreeUpgradeBtn.
        /// </summary>
        public void OnTabChangeEvent(TabItem itemSelected)
        {
            lastSelectedIndex = itemSelected.Index;
            
            PlayerPrefs.SetInt(lastTabKey, lastSelectedIndex);

            int index = 0;
            foreach (TabItem item in tabList)
            {
                item.TabChanged(itemSelected.Index, true);
                UpgradeUserDetail detail = MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[index];
                item.UpdateHighlight(detail.GetCurrentPrice() <= OwnedAmount && !detail.IsCompleted());
                index++;
            }

            if(itemSelected.Index == tabIndexWithFreeUpgradeBtn)
                tabDetail.ChangeUpgradeButton(true, ownedAmount, MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[lastSelectedIndex]);
            else
                tabDetail.ChangeUpgradeButton(false, ownedAmount, MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[lastSelectedIndex]);

            UpdateTabDetailPanel();
                            

            if (OnTabChange != null)
                OnTabChange(lastSelectedIndex);
        }

        /// <summary>
        /// Records that an upgrade was bought, then reports the selected upgrade's Setup.Id, not
        /// its tab index.
        /// </summary>
        public void OnUpgradeItem(TabDetail itemUpgraded, bool isFree)
        {
            PlayerPrefs.SetInt("UpgradeTutorialKey", 1);

            if (OnUpgrade != null)
                OnUpgrade(MonoSingleton<UpgradeManager>.Instance.UpgradeInfo.List.ElementAt(lastSelectedIndex).Setup.Id, isFree);
        }

        public void UpdateTabDetailPanel()
        {
            tabDetail.UpdateUI(OwnedAmount, MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[lastSelectedIndex]);
        }

        /// <summary>
        /// Only the first tab with the id is hidden.
        /// </summary>
        public void HideTabWithId(int id)
        {
            foreach (TabItem item in tabList)
            {
                if (item.GetId() == id)
                {
                    item.Deactivate();
                    break;
                }
            }
        }

        public void ShowWithId(int id)
        {
            foreach (TabItem item in tabList)
            {
                if (item.GetId() == id)
                {
                    item.Activate();
                    break;
                }
            }
        }

        /// <summary>
        /// Records which tab gets the ad button even when another tab is selected, so
        /// OnTabChangeEvent can show it later; it appears now only if that tab is the selected one.
        /// The default -1 clears it.
        /// </summary>
        public void ChangeUpgradeButton(bool watchAd, int tabIndex = -1)
        {
            tabIndexWithFreeUpgradeBtn = tabIndex;

            if (watchAd && lastSelectedIndex == tabIndex)
                tabDetail.ChangeUpgradeButton(true, ownedAmount, MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[lastSelectedIndex]);
            else
                tabDetail.ChangeUpgradeButton(false, ownedAmount, MonoSingleton<UpgradeManager>.Instance.UpgradeInfo[lastSelectedIndex]); 

            UpdateTabDetailPanel();            
        }
    }
}
