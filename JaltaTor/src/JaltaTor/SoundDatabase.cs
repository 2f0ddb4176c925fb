/*
 * Bundles the menu music clips with the gameplay and UI sound-effect assets into one data asset,
 * exposed through read-only properties for the sound manager to fetch.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu]
    public class SoundDatabase : ScriptableObject
    {
        [SerializeField] public AudioClip MenuIntro;
        [SerializeField] public AudioClip MenuLoop;

        /// <summary>
        /// Kept private and serialized so they can be assigned in the editor but not replaced from
        /// code.
        /// </summary>
        [SerializeField] private GameplaySfx _GameplaySfx;
        [SerializeField] private UISfx _UISfx;

        public UISfx UISfx
        {
            get
            {
                return _UISfx;
            }
        }

        public GameplaySfx GameplaysSfx
        {
            get
            {
                return _GameplaySfx;
            }
        }
    }
}
