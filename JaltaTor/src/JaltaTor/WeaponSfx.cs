/*
 * Provides a weapon sound asset with a pool of clip variants. getRandomSfx picks one of them,
 * lowering the chance of an immediate repeat.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "WeaponSfx", menuName = "Data/Weapon/WeaponSfx", order = 0)]
    public class WeaponSfx : ScriptableObject
    {
        public List<AudioClip> possibleSfx = new List<AudioClip>();

        /// <summary>
        /// Starts at 0 rather than -1, so even the first pick in a session redraws when it lands on
        /// index 0. The value lives on the shared asset, so every user of the same asset shares
        /// this memory.
        /// </summary>
        private int clipIndex = 0;

        /// <summary>
        /// Uses the same redraw rule as the voice asset: up to five redraws while the draw equals
        /// the previous index, and no check when it is -1.
        /// </summary>
        protected int RepeatCheck(int previousIndex, int range)
        {
            var randomIndex = UnityEngine.Random.Range(0, range);
            if (previousIndex == -1)
            {
                return randomIndex;
            }
            for (int i = 0; randomIndex == previousIndex && i < 5; randomIndex = UnityEngine.Random.Range(0, range), i++);
            return randomIndex;

        }

        public AudioClip getRandomSfx()
        {
            if (possibleSfx.Count > 0)
            {
                clipIndex = RepeatCheck(clipIndex, possibleSfx.Count);
                return possibleSfx[clipIndex];
            }

            JALNERIA.LogError("no vfx");
            return null;
        }
    }
        
}
