using System;

namespace GarnoNo.Economy
{
    /// <summary>
    /// Locks one item level until the player reaches a level.
    /// </summary>
    [Serializable]
    public class BlockUpgradeDetails
    {
        /// <summary>
        /// The locked item level, counted as CurrentLevel + 1 (the level the next purchase reaches).
        /// </summary>
        public int BlockObjectLevel;

        public int RequiredUserLevel;
    }
}
