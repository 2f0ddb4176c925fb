/*
 * Inspector-editable ad cap per reward video type: allowed count and refresh time.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class AdsLimitation
    {
        public ERewardVideoType rewardVideoType;
        [Min(0)]
        public int availableAds = 2;
        public float timeToRefresh = 5;
    }
}
