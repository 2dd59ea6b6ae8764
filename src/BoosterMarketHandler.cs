/*
 * Builds one BoosterItem for each entry in the market's booster list under contentTransform and
 * keeps them in boosterButtons. While this handler is enabled, it refreshes every visible item
 * whenever a rewarded video closes. That refresh lets items that dropped to Inactive become Ready
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;

public class BoosterMarketHandler : MonoSingleton<BoosterMarketHandler>
{
    [SerializeField] private Transform contentTransform;
    [SerializeField] private BoosterItem boosterTemplate;

    public List<BoosterItem> boosterButtons;

    private void Awake()
    {
    }

    void Start()
    {
        boosterButtons = new List<BoosterItem>();
        var boosters = MarketManager.Instance.BoosterList;

        for (int i = 0; i < boosters.List.Count; i++)
        {
            var booster = boosters.List.ElementAt(i);
            var newBoosterSlot = Instantiate(boosterTemplate, contentTransform);
            newBoosterSlot.Init(booster, this);
            boosterButtons.Add(newBoosterSlot);
        }
    }

    private void OnEnable()
    {
        MoPubManager.OnRewardedVideoClosedEvent += RefreshButtons;
    }

    private void OnDisable()
    {
        MoPubManager.OnRewardedVideoClosedEvent -= RefreshButtons;
    }

    void RefreshButtons(string adUnit)
    {
        foreach (var button in boosterButtons)
        {
            // Inactive items are skipped because their own OnEnable calls RefreshUI when they are
            // shown.
            if (button.gameObject.activeInHierarchy)
            {
                button.RefreshUI();
            }
        }
    }
}
