/*
 * Provides the shared base asset of voice clips, which the raccoon asset extends. It also supplies
 * RepeatCheck, the helper that lowers the chance of choosing the same random index twice in a row.
 * Single menu and repair clips are plain fields. Pools of variants are lists read by getters that
 * log an error and return null when the list is empty. Getters that take a ref index use
 * RepeatCheck and write the new pick back, so the caller holds the memory of the last clip.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JaltaTor
{
    public class VoicesSfx : ScriptableObject
    {
        public AudioClip OnoMenuThumbUp;
        public AudioClip OnoMenuStrong;
        public AudioClip OnoMenuPickMe;
        public AudioClip OnoMenuChecking;
        public AudioClip OnoMenuLaugh;
        public AudioClip Repair_Hammer;
        public AudioClip Repair_Saw;
        public AudioClip Repair_Finish;

        public List<AudioClip> possibleLaugh = new List<AudioClip>();
        public List<AudioClip> possibleGrimace = new List<AudioClip>();
        public List<AudioClip> possibleOnoShootingBalloon = new List<AudioClip>();
        public List<AudioClip> possibleOnoTakeOut = new List<AudioClip>();
        public List<AudioClip> possibleOnoHitHard = new List<AudioClip>();
        public List<AudioClip> possibleOnoHitSoft = new List<AudioClip>();
        public List<AudioClip> OnoVictoryCheer = new List<AudioClip>();
        
        /// <summary>
        /// Draws from 0 to range minus 1 and redraws up to five times while the draw equals
        /// previousIndex. For example, with range 3 and previous 1, a draw of 1 triggers a redraw,
        /// and one still stays at 1 after all six draws with a chance of (1/3)^6. With range 1 it
        /// always returns 0. A previous value of -1 skips the check, and range must be above 0.
        /// </summary>
        protected virtual int RepeatCheck(int previousIndex, int range)
        {
            var randomIndex = UnityEngine.Random.Range(0, range);
            if (previousIndex == -1)
            {
                return randomIndex;
            }
            for (int i = 0; randomIndex == previousIndex && i < 5; randomIndex = UnityEngine.Random.Range(0, range), i++);
            return randomIndex;

        }

        /// <summary>
        /// Uniform draw with no memory, so repeats are possible.
        /// </summary>
        public AudioClip getRandomGrimaceSfx()
        {
            if (possibleGrimace.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, possibleGrimace.Count);
                return possibleGrimace[index];
            }

            JALNERIA.LogError("no grimace sfx");
            return null;
        }

        public AudioClip getRandomLaughSfx(ref int previousLaughIndex)
        {
            if (possibleLaugh.Count > 0)
            {
                previousLaughIndex = RepeatCheck(previousLaughIndex, possibleLaugh.Count);
                return possibleLaugh[previousLaughIndex];
            }

            JALNERIA.LogError("no laugh sfx");
            return null;
        }

        /// <summary>
        /// Draws freely like the grimace getter. The ref argument is neither read nor updated.
        /// </summary>
        public AudioClip getRandomShootBalloon(ref int previousShootBallonIndex)
        {
            if (possibleOnoShootingBalloon.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, possibleOnoShootingBalloon.Count);
                return possibleOnoShootingBalloon[index];
            }

            JALNERIA.LogError("no laugh sfx");
            return null;
        }

        public AudioClip getRandomTakeOut(ref int previousTakeOutIndex)
        {
            if (possibleOnoTakeOut.Count > 0)
            {
                previousTakeOutIndex = RepeatCheck(previousTakeOutIndex, possibleOnoTakeOut.Count);
                return possibleOnoTakeOut[previousTakeOutIndex];
            }

            JALNERIA.LogError("no take out sfx");
            return null;
        }

        public AudioClip getRandomHitHard(ref int previousHitHardIndex)
        {
            if (possibleOnoHitHard.Count > 0)
            {
                previousHitHardIndex = RepeatCheck(previousHitHardIndex, possibleOnoHitHard.Count);
                return possibleOnoHitHard[previousHitHardIndex];
            }

            JALNERIA.LogError("no hit hard sfx");
            return null;
        }

        public AudioClip getRandomHitSoft(ref int previousHitSoftIndex)
        {
            if (possibleOnoHitSoft.Count > 0)
            {
                previousHitSoftIndex = RepeatCheck(previousHitSoftIndex, possibleOnoHitSoft.Count);
                return possibleOnoHitSoft[previousHitSoftIndex];
            }

            JALNERIA.LogError("no hit soft sfx");
            return null;
        }

        /// <summary>
        /// Same repeat-avoiding pattern over the victory cheer list.
        /// </summary>
        public AudioClip getRandomOnoCheer(ref int previousOnoCheerIndex)
        {
            if (OnoVictoryCheer.Count > 0)
            {
                previousOnoCheerIndex = RepeatCheck(previousOnoCheerIndex, OnoVictoryCheer.Count);
                return OnoVictoryCheer[previousOnoCheerIndex];
            }

            JALNERIA.LogError("no hit soft sfx");
            return null;
        }

    }
}
