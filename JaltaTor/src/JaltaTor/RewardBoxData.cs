/*
 * A reward box carries a rarity; the delayed variant adds candidate currency ids, an open time and
 * an isNew flag starting true.
 */
using System;
using System.Collections.Generic;

namespace JaltaTor
{
    [Serializable]
    public class RewardBox
    {
        internal ERarityId rarity;
    }

    
    [Serializable]
    public class DelayedRewardBox : RewardBox
    {
        public List<string> potentialSpetialCurrencies;
        public DateTime oppenTimeDate;
        public bool isNew = true;
    }
}
