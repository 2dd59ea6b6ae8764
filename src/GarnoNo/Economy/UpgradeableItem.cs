using System;
using System.Linq;
using UnityEngine;

namespace GarnoNo.Economy
{
    /// <summary>
    /// An item's saved level (under Setup.SaveKey) with the price and power that follow from it.
    /// </summary>
    [Serializable]
    public class UpgradeableItem<T> where T : UpgradeableItemSetup
    {
        public T Setup;

        [NonSerialized] private int currentLevel;
        [NonSerialized] private bool isLoaded;

        public int Index { get; set; }

        /// <summary>
        /// -1 means not bought yet (products); loaded on first use if Init has not run.
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                if (!isLoaded)
                {
                    Init();
                }

                return currentLevel;
            }
        }

        /// <summary>
        /// (Re)loads the saved level, defaulting to Setup.StartLevel.
        /// </summary>
        public void Init()
        {
            currentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.StartLevel);
            isLoaded = true;
        }

        /// <summary>
        /// Stops at the last level, MaxLevel - 1.
        /// </summary>
        public void IncreaseLevel()
        {
            if (!IsCompleted())
            {
                SaveLevel(CurrentLevel + 1);
            }
        }

        /// <summary>
        /// Buying: the level becomes 0.
        /// </summary>
        public void ResetLevel()
        {
            SaveLevel(0);
        }

        public bool IsCompleted()
        {
            return CurrentLevel >= Setup.MaxLevel - 1;
        }

        /// <summary>
        /// Price of the next step: the purchase price at the start level, then the next level's.
        /// </summary>
        public double GetCurrentPrice()
        {
            return FormulaHelper.CalculateValue(Setup.PriceBaseValue, Setup.PriceGrowth, CurrentLevel - Setup.StartLevel + 1);
        }

        public double GetCurrentPower()
        {
            return PowerAt(CurrentLevel);
        }

        public double GetMaxPower()
        {
            return PowerAt(Setup.MaxLevel - 1);
        }

        /// <summary>
        /// The number of thresholds reached, which is also the index of the next one.
        /// </summary>
        public int GetTargetPowerMultiplierIndex()
        {
            int level = CurrentLevel;
            return Setup.PowerMultiplierLevels.Count(threshold => level >= threshold);
        }

        /// <summary>
        /// An unbought product shows the power of level 0.
        /// </summary>
        private double PowerAt(int level)
        {
            double power = FormulaHelper.CalculateValue(Setup.PowerBaseValue, Setup.PowerGrowth, Math.Max(level, 0) + 1);
            foreach (int threshold in Setup.PowerMultiplierLevels)
            {
                if (level >= threshold)
                {
                    power *= Setup.PowerMultiplier;
                }
            }

            return power;
        }

        private void SaveLevel(int level)
        {
            currentLevel = level;
            isLoaded = true;
            PlayerPrefs.SetInt(Setup.SaveKey, level);
        }
    }
}
