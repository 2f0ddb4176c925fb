/*
 * Defines a raccoon voice and foley clip asset that adds raccoon-specific clips to the shared
 * voice set it inherits. Each getter picks a random clip from one list and, when that list is
 * empty, logs an error and returns null, so callers must handle a null clip. Some getters draw
 * freely. Others take a caller-held index by ref and pass it through the inherited RepeatCheck so
 * the same clip is unlikely to play twice in a row. The caller keeps that index between calls and
 * should start it at -1 so the first pick is unconstrained.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "RaccoonsSfx", menuName = "Data/Sound/RaccoonsSfx", order = 0)]
    public class RaccoonsSfx : VoicesSfx
    {
        /// <summary>
        /// Single clips are kept apart from the lists below and are not read by any getter in this
        /// class.
        /// </summary>
        public AudioClip FolRacHitLow02;
        public AudioClip FolRacHitLow03;
        public AudioClip FolRacHitLow04;
        public AudioClip FolRacHitHead02;
        public AudioClip FolRacHitHead03;

        public List<AudioClip> possibleOnoFatalitySplash = new List<AudioClip>();
        public List<AudioClip> possibleOnoTauntingNono = new List<AudioClip>();
        public List<AudioClip> possibleOnoTauntingSpanking = new List<AudioClip>();
        public List<AudioClip> possibleOnoShakeHead = new List<AudioClip>();
        public List<AudioClip> possibleOnoRacStun = new List<AudioClip>();
        /// <summary>
        /// Despite its single-clip name, this is a pool that getRandomFolRacHitLow draws from.
        /// </summary>
        public List<AudioClip> FolRacHitLow01 = new List<AudioClip>();
        public List<AudioClip> possibleFolRacHitMid = new List<AudioClip>();
        public List<AudioClip> possibleFolRacHitLowStand = new List<AudioClip>();
        public List<AudioClip> possibleFolRacHitMidStand = new List<AudioClip>();

        /// <summary>
        /// Uses a plain uniform draw with no memory, so the same clip can repeat on back-to-back
        /// calls.
        /// </summary>
        public AudioClip getRandomFatalityOno()
        {
            if (possibleOnoFatalitySplash.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, possibleOnoFatalitySplash.Count);
                return possibleOnoFatalitySplash[index];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        /// <summary>
        /// The ref index is overwritten with the chosen slot, so the caller's variable carries the
        /// last pick into the next call.
        /// </summary>
        public AudioClip getRandomOnoTauntingNono(ref int previousIndex)
        {
            if (possibleOnoTauntingNono.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, possibleOnoTauntingNono.Count);
                return possibleOnoTauntingNono[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        public AudioClip getRandomOnoTauntingSpanking(ref int previousIndex)
        {
            if (possibleOnoTauntingSpanking.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, possibleOnoTauntingSpanking.Count);
                return possibleOnoTauntingSpanking[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        /// <summary>
        /// Uses a plain uniform draw like the fatality getter, so repeats are possible.
        /// </summary>
        public AudioClip getRandomOnoShakeHead()
        {
            if (possibleOnoShakeHead.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, possibleOnoShakeHead.Count);
                return possibleOnoShakeHead[index];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        public AudioClip getRandomOnoRacStun()
        {
            if (possibleOnoRacStun.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, possibleOnoRacStun.Count);
                return possibleOnoRacStun[index];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        /// <summary>
        /// Same repeat-avoiding pattern, over the standing low-hit pool.
        /// </summary>
        public AudioClip getRandomFolRacHitLowStand(ref int previousIndex)
        {
            if (possibleFolRacHitLowStand.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, possibleFolRacHitLowStand.Count);
                return possibleFolRacHitLowStand[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        /// <summary>
        /// Reads the FolRacHitLow01 list, not the single FolRacHitLow02 to 04 clips.
        /// </summary>
        public AudioClip getRandomFolRacHitLow(ref int previousIndex)
        {
            if (FolRacHitLow01.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, FolRacHitLow01.Count);
                return FolRacHitLow01[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        public AudioClip getRandomFolRacHitMid(ref int previousIndex)
        {
            if (possibleFolRacHitMid.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, possibleFolRacHitMid.Count);
                return possibleFolRacHitMid[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }

        public AudioClip getRandomFolRacHitMidStand(ref int previousIndex)
        {
            if (possibleFolRacHitMidStand.Count > 0)
            {
                previousIndex = RepeatCheck(previousIndex, possibleFolRacHitMidStand.Count);
                return possibleFolRacHitMidStand[previousIndex];
            }

            JALNERIA.LogError("no sfx");
            return null;
        }
    }
}
