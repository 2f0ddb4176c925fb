/*
 * Serializable battle summary whose short private field names become its serialized keys, so
 * renaming a field changes the output. The constructor converts booleans to 0 or 1: free look sets
 * scroll, and each tap flag becomes an int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class O7AnalyticsBattleResult
    {
        [Serializable]
        public class Description
        {
            [SerializeField]
            private List<int> hits;
            [SerializeField]
            private List<int> taps;
            /// <summary>
            /// The hits list is stored as passed, not copied, while taps are converted one by one,
            /// so [true, false, true] becomes [1, 0, 1]; the taps list must not be null.
            /// </summary>
            public Description(List<int> hits, List<bool> taps)
            {
                this.hits = hits;
                this.taps = new List<int>();
                foreach (bool b in taps)
                {
                    this.taps.Add(b ?  1 : 0 );
                }
            }
        }
        
        [SerializeField]
        private int nturns;
        [SerializeField]
        private Description d;
        [SerializeField]
        private int energy;
        [SerializeField]
        private string world;
        [SerializeField]
        private int scroll;
        [SerializeField]
        private int op;
        
        public O7AnalyticsBattleResult(int numberTurns, List<int> hits, List<bool> taps, int playerLife, string worldId, bool useFreeLook, int numberEnemies)
        {
            nturns = numberTurns;
            d = new Description(hits, taps);
            energy = playerLife;
            world = worldId;
            scroll = useFreeLook ? 1 : 0;
            op = numberEnemies;
        }

    }
}
