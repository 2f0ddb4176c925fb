/*
 * Asset holding the fish list and a fish-frequency range, which defaults to start 0 and length 4.
 * Fishes returns the stored list itself, so callers share it and can change it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "FishConfiguration", menuName = "Data/Gameplay/FishConfiguration", order = 1)]
    public class FishConfiguration : ScriptableObject
    {
        [SerializeField]
        private List<FishData> _fishDatas = new List<FishData>();

        [SerializeField]
        private RangeInt _fishFrequency = new RangeInt(0, 4);

        public List<FishData> Fishes
        {
            get { return _fishDatas; }
        }

        public RangeInt FishFrequency
        {
            get { return _fishFrequency; }
        }
    }
}
