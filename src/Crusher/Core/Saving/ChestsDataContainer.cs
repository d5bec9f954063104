/*
 * Serializable containers for saved chests: one record per chest plus a count of collected chests.
 */
using System;
using System.Collections.Generic;

namespace Crusher.Core.Saving
{
    [Serializable]
    public class ChestsDataContainer
    {
        public List<ChestsSaveData> chestsSaveData;
        public int collectedChestsCount;
    }

    [Serializable]
    public class ChestsSaveData
    {
        /// <summary>
        /// Saved per chest: its remaining time, opened flag, item and ore names, and its number.
        /// </summary>
        public int timeToOpen;
        public bool alreadyOpened;
        public string itemName;
        public string oreName;
        public int chestNumber;
    }
}
