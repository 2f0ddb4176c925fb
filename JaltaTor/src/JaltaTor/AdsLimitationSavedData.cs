/*
 * Serializable record of how many ads were watched and the date that count refreshes.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class AdsLimitationSavedData
    {
        public int numberOfAdWached;
        public DateTime dateToRefresh;

        public AdsLimitationSavedData(int a_numberOfAdWached, DateTime a_dateToRefresh)
        {
            numberOfAdWached = a_numberOfAdWached;
            dateToRefresh = a_dateToRefresh;
        }
    }
}
