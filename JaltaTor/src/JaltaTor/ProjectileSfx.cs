/*
 * Holds projectile sound clips in an asset made in the editor and returns one clip per call. Most
 * getters pick from their list with no memory of earlier picks. Only the splash getter goes
 * through RepeatCheck and the clipIndex field. Every getter logs "no sfx" and returns null on an
 * empty list, so callers must accept a null clip. The three single clips have no getters and are
 * read directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Created from Data/Weapon/ProjectileSfx in the Create menu, with the pools filled in the
    /// Inspector.
    /// </summary>
    [CreateAssetMenu(fileName = "ProjectileSfx", menuName = "Data/Weapon/ProjectileSfx", order = 0)]
    public class ProjectileSfx : ScriptableObject
    {

        public List<AudioClip> possibleBounceSfx = new List<AudioClip>();
        public List<AudioClip> possibleSplashSfx = new List<AudioClip>();
        public List<AudioClip> possibleOnClickExplode = new List<AudioClip>();
        public List<AudioClip> possibleOnClickSpeedup = new List<AudioClip>();
        public List<AudioClip> possibleOnClickFall = new List<AudioClip>();
        public List<AudioClip> possibleOnClickCluster = new List<AudioClip>();
        public List<AudioClip> OnExplodeRainbow = new List<AudioClip>();
        public List<AudioClip> OnLaunchNinja = new List<AudioClip>();
        public List<AudioClip> possibleOnProjectileStick = new List<AudioClip>();

        public AudioClip OnExplodeAngelaFish;
        public AudioClip OnProjectileRollLoop;
        public AudioClip OnProjectileRollStart;

        /// <summary>
        /// Index of the last splash returned. It starts at 0, so the first splash call already
        /// tries to avoid index 0.
        /// </summary>
        private int clipIndex;

        /// <summary>
        /// Protected, so subclasses can reuse it. Draws in [0, range), and a previousIndex of -1
        /// returns the first draw as is. Otherwise it draws again at most five times while the draw
        /// equals previousIndex, so a repeat stays possible. With range 2, all six draws match with
        /// probability 1/64. With range 1, the cap is what ends the loop.
        /// </summary>
        protected int RepeatCheck(int previousIndex, int range)
        {
            int index = Random.Range(0, range);
            if (previousIndex == -1)
            {
                return index;
            }
            int count = 0;
            while (index == previousIndex && count<5)
            {
                index = Random.Range(0, range);
                count++;
            }
            return index;
        }

        /// <summary>
        /// Picks with no repeat avoidance, so consecutive calls may return the same clip.
        /// </summary>
        public AudioClip getRandomOnClickExplode()
        {
            if (possibleOnClickExplode.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleOnClickExplode.Count);
            return possibleOnClickExplode[index];
        }
        public AudioClip getRandomOnClickFall()
        {
            if (possibleOnClickSpeedup.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleOnClickSpeedup.Count);
            return possibleOnClickSpeedup[index];
        }
        public AudioClip getRandomOnClickSpeedup()
        {
            if (possibleOnClickFall.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleOnClickFall.Count);
            return possibleOnClickFall[index];
        }
        public AudioClip getRandomOnClickCluster()
        {
            if (possibleOnClickCluster.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleOnClickCluster.Count);
            return possibleOnClickCluster[index];
        }
        public AudioClip getRandomSplashSfx()
        {
            if (possibleSplashSfx.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            // Stores the result in clipIndex so the next splash avoids it.
            clipIndex = RepeatCheck(clipIndex, possibleSplashSfx.Count);
            return possibleSplashSfx[clipIndex];
        }
        public AudioClip getRandomBounceSfx()
        {
            if (possibleBounceSfx.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleBounceSfx.Count);
            return possibleBounceSfx[index];
        }
        public AudioClip getRandomProjectileStickSfx()
        {
            if (possibleOnProjectileStick.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleOnProjectileStick.Count);
            return possibleOnProjectileStick[index];
        }

        /// <summary>
        /// The rainbow and ninja pools use the same empty check and pick as the click getters.
        /// </summary>
        public AudioClip getRandomProjectileExplodeRainbow()
        {
            if (OnExplodeRainbow.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, OnExplodeRainbow.Count);
            return OnExplodeRainbow[index];
        }
        public AudioClip getRandomProjectileLaunchNinja()
        {
            if (OnLaunchNinja.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, OnLaunchNinja.Count);
            return OnLaunchNinja[index];
        }
    }
}
