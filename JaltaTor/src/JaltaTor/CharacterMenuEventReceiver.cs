/*
 * Plays a character's voice and repair sounds for the menu character it sits under. Start finds
 * the CharacterMenu on this object or a parent, and each public method reads that menu's
 * CharacterData.VoicesSfx and hands one clip to SoundManager. A method does nothing when no voice
 * set is assigned, but it needs Start to have run and Init to have given the menu its data. The
 * seven voice methods use PlaySfxLimited, while the three repair sounds use PlaySoundFX.
 */
using UnityEngine;

namespace JaltaTor
{
    public class CharacterMenuEventReceiver : MonoBehaviour
    {
        private CharacterMenu _characterMenu = null;
        
        /// <summary>
        /// These hold the last index chosen in each random category. Each is passed by ref so the
        /// picker can read and replace it, starts at -1 before any pick, and is kept per receiver.
        /// </summary>
        private int previousHitSoftIndex = -1;
        private int previousOnoCheerIndex = -1;
        private int previousTakeOutIndex = -1;
        
        private void Start()
        {
            // GetComponentInParent also checks this object, then walks up the parents, so the
            // receiver can sit on any child of the menu character.
            _characterMenu = transform.GetComponentInParent<CharacterMenu>();
        }
        
        public void PlayOnoMenuThumbUp()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.OnoMenuThumbUp);
            }
        }
        
        public void PlayOnoMenuStrong()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.OnoMenuStrong);
            }
        }
        
        public void PlayOnoMenuPickMe()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.OnoMenuPickMe);
            }
        }

        public void PlayOnoMenuChecking()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.OnoMenuChecking);
            }
        }
        
        /// <summary>
        /// The hit clip comes from the random HitSoft picker and not a fixed field, with
        /// previousHitSoftIndex updated in place.
        /// </summary>
        public void PlayOnoHitSoft()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.getRandomHitSoft(ref previousHitSoftIndex));
            }
        }
        
        /// <summary>
        /// This method draws from the OnoCheer list, and PlayOnoCheerMenu below draws from the
        /// TakeOut list, each with its own previous index.
        /// </summary>
        public void PlayOnoMenuLaugh()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.getRandomOnoCheer(ref previousOnoCheerIndex));
            }
        }
        
        public void PlayOnoCheerMenu()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySfxLimited(
                    _characterMenu.CharacterData.VoicesSfx.getRandomTakeOut(ref previousTakeOutIndex));
            }
        }

        /// <summary>
        /// Repair clips go straight to PlaySoundFX rather than the limited player used by the voice
        /// methods.
        /// </summary>
        public void PlayRepairFinish()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySoundFX(_characterMenu.CharacterData.VoicesSfx.Repair_Finish);
            }
        }
        
        public void PlayRepairSaw()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySoundFX(_characterMenu.CharacterData.VoicesSfx.Repair_Saw);
            }
        }
        
        public void PlayRepairHammer()
        {
            if (_characterMenu.CharacterData.VoicesSfx)
            {
                SoundManager.Instance.PlaySoundFX(_characterMenu.CharacterData.VoicesSfx.Repair_Hammer);
            }
        }
    }
}
