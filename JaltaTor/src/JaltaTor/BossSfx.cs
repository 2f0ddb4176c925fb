/*
 * Holds the boss's sound clips in an asset made in the editor and returns one clip per call. Each
 * getter picks from its own list with Random.Range and does not remember its last pick, so the
 * same clip can come back on consecutive calls. An empty list makes the getter log "no sfx"
 * through JALNERIA.LogError and return null, so callers must handle a null clip. The numbered
 * single clips have no getters and are read straight from the fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Designers create instances from Data/Sound/BossSfx in the Create menu. The lists and clips
    /// below are filled in the Inspector and saved with the asset.
    /// </summary>
    [CreateAssetMenu(fileName = "BossSfx", menuName = "Data/Sound/BossSfx", order = 0)]
    public class BossSfx : VoicesSfx
    {
        /// <summary>
        /// Each list is the pool for one boss action and is read only by its matching getRandom
        /// method. The lists start empty, so a new asset returns null until clips are assigned.
        /// </summary>
        public List<AudioClip> possibleFolBossStandHead = new List<AudioClip>();
        public List<AudioClip> possibleFolBossStandLow = new List<AudioClip>();
        public List<AudioClip> possibleFolBossStandMid = new List<AudioClip>();
        public List<AudioClip> possibleFolBossTauntBicep = new List<AudioClip>();
        public List<AudioClip> possibleFolBossTauntLaughing = new List<AudioClip>();
        public List<AudioClip> possibleFolBossTauntLooser = new List<AudioClip>();
        public List<AudioClip> possibleFolBossHitMid = new List<AudioClip>();
        public List<AudioClip> possibleFolBossJump = new List<AudioClip>();
        public List<AudioClip> possibleFolBossLand = new List<AudioClip>();

        /// <summary>
        /// Fixed clips with no random choice. No method here chooses among them, so callers pick
        /// the variant themselves.
        /// </summary>
        public AudioClip FolBossHitHead01;
        public AudioClip FolBossHitHead02;
        public AudioClip FolBossHitHead03;

        public AudioClip FolBossHitLow01;
        public AudioClip FolBossHitLow02;
        public AudioClip FolBossHitLow03;
        public AudioClip FolBossHitLow04;
        

        public AudioClip getRandomFolBossStandHead()
        {
            // Count is never negative, so this is the empty check. Returning early avoids indexing
            // an empty list, which would throw.
            if (possibleFolBossStandHead.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            // The int overload of Random.Range excludes its upper bound, so with 3 clips the index
            // is 0, 1 or 2.
            int index = Random.Range(0, possibleFolBossStandHead.Count);
            return possibleFolBossStandHead[index];
        }
        public AudioClip getRandomFolBossStandLow()
        {
            if (possibleFolBossStandLow.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossStandLow.Count);
            return possibleFolBossStandLow[index];
        }
        public AudioClip getRandomFolBossStandMid()
        {
            if (possibleFolBossStandMid.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossStandMid.Count);
            return possibleFolBossStandMid[index];
        }

        public AudioClip getRandomFolBossTauntBicep()
        {
            if (possibleFolBossTauntBicep.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossTauntBicep.Count);
            return possibleFolBossTauntBicep[index];
        }
        public AudioClip getRandomFolBossTauntLaugh()
        {
            if (possibleFolBossTauntLaughing.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossTauntLaughing.Count);
            return possibleFolBossTauntLaughing[index];
        }

        public AudioClip getRandomFolBossTauntLooser()
        {
            if (possibleFolBossTauntLooser.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossTauntLooser.Count);
            return possibleFolBossTauntLooser[index];
        }
        public AudioClip getRandomFolBossHitMid()
        {
            if (possibleFolBossHitMid.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossHitMid.Count);
            return possibleFolBossHitMid[index];
        }
        
        public AudioClip getRandomFolBossJump()
        {
            if (possibleFolBossJump.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossJump.Count);
            return possibleFolBossJump[index];
        }
        /// <summary>
        /// Jump and land follow the same path as the other getters: an error log and null when
        /// empty, otherwise a pick with no memory of the last result.
        /// </summary>
        public AudioClip getRandomFolBossLand()
        {
            if (possibleFolBossLand.Count <= 0)
            {
                JALNERIA.LogError("no sfx");
                return null;
            }
            int index = Random.Range(0, possibleFolBossLand.Count);
            return possibleFolBossLand[index];
        }
    }
}
