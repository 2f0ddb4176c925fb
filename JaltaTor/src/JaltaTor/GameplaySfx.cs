/*
 * Stores gameplay sound clips in an asset made in the editor and returns one clip per request.
 * There are two kinds of getters. The coin and take-out getters draw from their list with no
 * memory of earlier picks. The hit, footstep, swim, splash, impact, stack-destroy and animal-voice
 * getters go through RepeatCheck to avoid returning the index they returned last. All of those
 * share the single clipIndex field, so the index they avoid is whatever the last of them returned,
 * possibly from another list. Every getter logs "no sfx" and returns null when its list is empty.
 * The single clips have no getters and are read from the fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Created from Data/Sound/GameplaySfx in the Create menu. It derives directly from
    /// ScriptableObject, unlike BossSfx and PlayerSfx, so it has no VoicesSfx members.
    /// </summary>
    [CreateAssetMenu(fileName = "GameplaySfx", menuName = "Data/Sound/GameplaySfx", order = 0)]
    public class GameplaySfx : ScriptableObject
    {
        /// <summary>
        /// Pools of clips that can stand in for each other, one pool per event. Each pool is read
        /// only by its matching getter and starts empty until filled in the Inspector.
        /// </summary>
        public List<AudioClip> possibleUICoinsCollect = new List<AudioClip>();
        public List<AudioClip> possibleUICoinsPickup = new List<AudioClip>();
        public List<AudioClip> possibleFolFtstp = new List<AudioClip>();
        public List<AudioClip> possibleFolTakeOutBalloon = new List<AudioClip>();
        public List<AudioClip> possibleFolTakeOutLauncher = new List<AudioClip>();
        public List<AudioClip> possibleFolHitHeadStart = new List<AudioClip>();
        public List<AudioClip> possibleFolHitHeadStand = new List<AudioClip>();
        public List<AudioClip> possibleFolHitMidStart = new List<AudioClip>();
        public List<AudioClip> possibleFolHitMidStand = new List<AudioClip>();
        public List<AudioClip> possibleFolHitLowStart = new List<AudioClip>();
        public List<AudioClip> possibleFolHitLowStand = new List<AudioClip>();
        public List<AudioClip> possibleFolRaccHitHeadStand = new List<AudioClip>();
        public List<AudioClip> possibleFolSwimming = new List<AudioClip>();
        public List<AudioClip> possibleSeaplashSfx = new List<AudioClip>();
        public List<AudioClip> possibleHitImpact = new List<AudioClip>();
        public List<AudioClip> possibleStackDestroyBox = new List<AudioClip>();
        public List<AudioClip> possibleStackDestroyBarrel = new List<AudioClip>();
        public List<AudioClip> possibleStackDestroyBag = new List<AudioClip>();
        /// <summary>
        /// The animal voice pools keep their Ono_ names as written. Their getters use the same
        /// empty check and RepeatCheck path as the hit pools.
        /// </summary>
        public List<AudioClip> Ono_Animal_Cage_Cmon = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Cage_Forcing = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Cage_Hello = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Cage_JumpOut = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Cage_ShowLock = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Cage_Sight = new List<AudioClip>();
        public List<AudioClip> Ono_Animal_Free_Hello = new List<AudioClip>();


        /// <summary>
        /// Single clips that callers read directly. An unassigned clip is simply null.
        /// </summary>
        public AudioClip CharacterWin;
        public AudioClip CharacterLose;
        public AudioClip SFXFatalitySuccess;
        public AudioClip SFXProjectileFlyingSweetener;
        public AudioClip FolVictoryBackPack;
        public AudioClip FolVictoryJubilation;
        public AudioClip FolVictoryDab;
        public AudioClip FolVictoryCharleston;
        public AudioClip FolVictoryCharleston2;
        public AudioClip FolVictoryElectroShuffle;
        public AudioClip FolVictoryIrishDance;
        public AudioClip Ono_Stretch;
        public AudioClip ShakeScreenSound;
        public AudioClip TokenVanishing;

        /// <summary>
        /// Last index returned by any getter that uses RepeatCheck. It starts at 0, so the first
        /// such call avoids index 0 whenever its list has two or more clips. Because it is shared,
        /// the getters affect each other: after a footstep returns 2, a following hit-head call
        /// avoids index 2 in its own list.
        /// </summary>
        private int clipIndex;

        /// <summary>
        /// Draws an index in [0, range) and draws again until it differs from previousIndex.
        /// Example: with previousIndex 1 and range 3, draws of 1 and then 0 return 0. If
        /// previousIndex lies outside [0, range), the first draw already differs and is kept.
        /// </summary>
        private int RepeatCheck(int previousIndex, int range)
        {
            int index = Random.Range(0, range);
            // The range > 1 guard matters for a one-clip list, whose only index always equals the
            // previous one; without it the loop would never end. There is no retry cap, so the
            // loop stops only when it draws a different value.
            while (index == previousIndex && range > 1)
            {
                index = Random.Range(0, range);
            }
            return index;
        }


        /// <summary>
        /// The coin getters have no repeat check, so the same clip can come back on consecutive
        /// calls.
        /// </summary>
        public AudioClip getRandomUICoinsCollect()
        {
            if (possibleUICoinsCollect.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            // With 4 clips, Random.Range(0, 4) yields 0 to 3.
            int index = Random.Range(0, possibleUICoinsCollect.Count);
            return possibleUICoinsCollect[index];
        }
        public AudioClip getRandomUICoinsPickup()
        {
            if (possibleUICoinsPickup.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleUICoinsPickup.Count);
            return possibleUICoinsPickup[index];
        }
        /// <summary>
        /// Footsteps go through RepeatCheck, so two steps in a row don't reuse an index as long as
        /// the pool has at least two clips.
        /// </summary>
        public AudioClip getRandomFolFtstp()
        {
            if (possibleFolFtstp.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }

            // Writes the result back to the shared clipIndex, which the next RepeatCheck-based
            // getter will then try to avoid.
            clipIndex = RepeatCheck(clipIndex, possibleFolFtstp.Count);

            return possibleFolFtstp[clipIndex];
        }
        /// <summary>
        /// Like the coin getters, the take-out getters neither read nor update clipIndex.
        /// </summary>
        public AudioClip getRandomFolTakeOutBalloon()
        {
            if (possibleFolTakeOutBalloon.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolTakeOutBalloon.Count);
            return possibleFolTakeOutBalloon[index];
        }
        public AudioClip getRandomFolTakeOutLauncher()
        {
            if (possibleFolTakeOutLauncher.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolTakeOutLauncher.Count);
            return possibleFolTakeOutLauncher[index];
        }
        /// <summary>
        /// The head, mid and low hit getters each draw from their own start or stand pool but avoid
        /// the same shared index. Alternating between them can therefore still repeat a clip within
        /// one pool.
        /// </summary>
        public AudioClip getRandomFolHitHeadStart()
        {
            if (possibleFolHitHeadStart.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitHeadStart.Count);
            return possibleFolHitHeadStart[clipIndex];
        }
        public AudioClip getRandomFolHitHeadStand()
        {
            if (possibleFolHitHeadStand.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitHeadStand.Count);
            return possibleFolHitHeadStand[clipIndex];
        }
        public AudioClip getRandomFolRaccHitHeadStand()
        {
            if (possibleFolRaccHitHeadStand.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolRaccHitHeadStand.Count);
            return possibleFolRaccHitHeadStand[clipIndex];
        }

        public AudioClip getRandomFolHitMidStart()
        {
            if (possibleFolHitMidStart.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitMidStart.Count);
            return possibleFolHitMidStart[clipIndex];
        }
        public AudioClip getRandomFolHitMidStand()
        {
            if (possibleFolHitMidStand.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitMidStand.Count);
            return possibleFolHitMidStand[clipIndex];
        }
        public AudioClip getRandomFolHitLowStart()
        {
            if (possibleFolHitLowStart.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitLowStart.Count);
            return possibleFolHitLowStart[clipIndex];
        }
        public AudioClip getRandomFolHitLowStand()
        {
            if (possibleFolHitLowStand.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolHitLowStand.Count);
            return possibleFolHitLowStand[clipIndex];
        }
        public AudioClip getRandomFolSwim()
        {
            if (possibleFolSwimming.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleFolSwimming.Count);
            return possibleFolSwimming[clipIndex];
        }
        public AudioClip getRandomSeaSplashSfx()
        {
            if (possibleSeaplashSfx.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleSeaplashSfx.Count);
            return possibleSeaplashSfx[clipIndex];
        }
        public AudioClip getRandomHitImpact()
        {
            if (possibleHitImpact.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleHitImpact.Count);
            return possibleHitImpact[clipIndex];
        }
        /// <summary>
        /// The three stack-destroy getters differ only in the pool they read, and each one updates
        /// the same clipIndex.
        /// </summary>
        public AudioClip getRandomStackDestroyBoxSfx()
        {
            if (possibleStackDestroyBox.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleStackDestroyBox.Count);
            return possibleStackDestroyBox[clipIndex];
        }

        public AudioClip getRandomStackDestroyBarrelSfx()
        {
            if (possibleStackDestroyBarrel.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleStackDestroyBarrel.Count);
            return possibleStackDestroyBarrel[clipIndex];
        }

        public AudioClip getRandomStackDestroyBagSfx()
        {
            if (possibleStackDestroyBag.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, possibleStackDestroyBag.Count);
            return possibleStackDestroyBag[clipIndex];
        }

        #region Cage Animal Voices
        /// <summary>
        /// With one clip in Ono_Animal_Cage_Cmon, RepeatCheck returns 0 every time. The same line
        /// repeats instead of the call stalling.
        /// </summary>
        public AudioClip getRandomAnimalCmon()
        {
            if (Ono_Animal_Cage_Cmon.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex,Ono_Animal_Cage_Cmon.Count);
            return Ono_Animal_Cage_Cmon[clipIndex];
        }
        public AudioClip getRandomAnimalForce()
        {
            if (Ono_Animal_Cage_Forcing.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Cage_Forcing.Count);
            return Ono_Animal_Cage_Forcing[clipIndex];
        }

        public AudioClip getRandomAnimalCageHello()
        {
            if (Ono_Animal_Cage_Hello.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Cage_Hello.Count);
            return Ono_Animal_Cage_Hello[clipIndex];
        }
        public AudioClip getRandomAnimalJumpOut()
        {
            if (Ono_Animal_Cage_JumpOut.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Cage_JumpOut.Count);
            return Ono_Animal_Cage_JumpOut[clipIndex];
        }
        public AudioClip getRandomAnimalShowLock()
        {
            if (Ono_Animal_Cage_ShowLock.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Cage_ShowLock.Count);
            return Ono_Animal_Cage_ShowLock[clipIndex];
        }
        public AudioClip getRandomAnimalSight()
        {
            if (Ono_Animal_Cage_Sight.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Cage_Sight.Count);
            return Ono_Animal_Cage_Sight[clipIndex];
        }
        #endregion

        #region Free Animal's Voices
        /// <summary>
        /// The free-animal greeting follows the same path: an error log and null when the list is
        /// empty, otherwise a RepeatCheck pick that also moves the shared clipIndex.
        /// </summary>
        public AudioClip getRandomAnimalFreeHello()
        {
            if (Ono_Animal_Free_Hello.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            clipIndex = RepeatCheck(clipIndex, Ono_Animal_Free_Hello.Count);
            return Ono_Animal_Free_Hello[clipIndex];
        }
        #endregion
    }
}
