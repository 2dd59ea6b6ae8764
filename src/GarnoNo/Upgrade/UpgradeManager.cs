/*
 * Defines an upgrade's display and highlight setup, its per-player state, and a manager holding
 * the ordered list of upgrades. UpgradeHandler builds one tab per entry, in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo.Economy;
using UnityEngine.Events;

namespace GarnoNo.Upgrade
{

    [System.Serializable]
    public class UpgradeInfo : UpgradeableItemSetup
    {
        [Header("UI")]
        public Sprite TabIcon;
        public string Name;
        public string Description;
        public Color ThemeColor;
        public int Id;

        [Header("Highlight")]
        public bool HighlightEnabled = true;
        /// <summary>
        /// Multiplied into the theme color while highlighting; 0.8 darkens each color channel by a
        /// fifth.
        /// </summary>
        public Color HighlightColor = new Color(0.8f, 0.8f, 0.8f);
        public float HighlightSpeed = 0.25f;
        public iTween.EaseType HighlightEaseType = iTween.EaseType.easeInOutSine;
    }

    [Serializable]
    public class ReorderableUpgradeList : ReorderableList<UpgradeUserDetail>
    {
        
    }

    [Serializable]
    public class UpgradeUserDetail : UpgradeableItem<UpgradeInfo>
    {
        //Empty because inherited function does all the work
    }

    public class UpgradeManager : MonoSingleton<UpgradeManager>
    {
        /// <summary>
        /// List order sets the tab order and the index the upgrade UI uses for lookups.
        /// </summary>
        [SerializeField, Reorderable("Upgrade Details", true, true, true)] public ReorderableUpgradeList UpgradeInfo;

        /// <summary>
        /// Linear search returning the first entry with the id, or null if there is none.
        /// </summary>
        public UpgradeUserDetail GetUpgradeWithId(int id)
        {
            foreach (UpgradeUserDetail item in UpgradeInfo.List)
            {
                if(item.Setup.Id == id)
                    return item;
            }
            return null;
        }
    }

    
}
