using System;

namespace GarnoNo
{
    /// <summary>
    /// Geometric growth shared by levels, prices and powers.
    /// </summary>
    public static class FormulaHelper
    {
        /// <summary>
        /// baseValue * multiplier^(level - 1): level 1 gives the base value.
        /// </summary>
        public static double CalculateValue(double baseValue, double multiplier, int level)
        {
            return baseValue * Math.Pow(multiplier, level - 1);
        }
    }
}
