using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Economy
{
    /// <summary>
    /// Designer data of an upgradeable item: where its level is saved, how far it goes, and how
    /// price and power grow.
    /// </summary>
    public abstract class UpgradeableItemSetup : ScriptableObject
    {
        [Header("Upgrade")]
        public string SaveKey;

        /// <summary>
        /// Level before any purchase: -1 for items that must be bought first (products), 0 for items
        /// owned from the start (machine upgrades).
        /// </summary>
        public int StartLevel;

        /// <summary>
        /// Levels are 0-based, so the last level is MaxLevel - 1.
        /// </summary>
        public int MaxLevel = 10;

        /// <summary>
        /// Price at the start level (the purchase price of a product); each level multiplies it by
        /// PriceGrowth.
        /// </summary>
        public double PriceBaseValue = 100;
        public double PriceGrowth = 1.15;

        /// <summary>
        /// Power at level 0; each level multiplies it by PowerGrowth.
        /// </summary>
        public double PowerBaseValue = 100;
        public double PowerGrowth = 1.1;

        /// <summary>
        /// Level thresholds in ascending order; each one reached multiplies the power by
        /// PowerMultiplier.
        /// </summary>
        public List<int> PowerMultiplierLevels = new List<int>();
        public double PowerMultiplier = 2;

        public List<BlockUpgradeDetails> BlockUpgradeDetails = new List<BlockUpgradeDetails>();
    }
}
