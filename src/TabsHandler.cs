/*
 * Keeps one market tab selected: every tab's selection event goes to one handler that deselects
 * the previous tab before selecting the new one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TabsHandler : MonoBehaviour
{
    [SerializeField]
    private List<MarketTabItem> marketTabs;
        
    private MarketTabItem lastSelectedTab;

    private void Start()
    {
        foreach (MarketTabItem item in marketTabs)
        {
            item.OnTabSelected += OnTabSelected;
        }
        // The first list entry starts selected; First throws on an empty list.
        OnTabSelected(marketTabs.First());
    }

    private void OnTabSelected(MarketTabItem item)
    {
        if (lastSelectedTab)
        {
            lastSelectedTab.Deselect();
        }

        item.Select();
        lastSelectedTab = item;
    }

    void Update()
    {        
    }
}
