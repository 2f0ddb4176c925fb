/*
 * Turns animation events into sounds. Each handler first checks that SoundManager's GameplaySfx
 * asset is assigned, then takes a random clip for that moment from it and hands the clip to
 * SoundManager.
 */
using JaltaTor;
using UnityEngine;

namespace JaltaTor
{
    public class AnimalEventReciver : MonoBehaviour
    {
        //ON  Call directly in the animation
        public void PlayOnoMenuCmon()
        {
            // If GameplaySfx is unassigned, the event is silent instead of throwing.
            if(SoundManager.Instance.GameplaySfx)
            {
                // Talk plays the voice-like clips; Cmon, Force, CageHello, ShowLock, Sight and
                // FreeHello all use it.
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalCmon());
            }
        }

        public void PlayOnoMenuForce()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalForce());
            }
        }

        public void PlayOnoMenuCageHello()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalCageHello());
            }
        }

        public void PlayOnoMenuJumpOut()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                // Unlike the talk handlers, jump-out goes through PlayUISound rather than Talk.
                SoundManager.Instance.PlayUISound(SoundManager.Instance.GameplaySfx.getRandomAnimalJumpOut());
            }
        }

        public void PlayOnoMenuShowLock()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalShowLock());
            }
        }

        public void PlayOnoMenuSight()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalSight());
            }
        }

        public void PlayOnoMenuFreeHello()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                SoundManager.Instance.Talk(SoundManager.Instance.GameplaySfx.getRandomAnimalFreeHello());
            }
        }
        public void PlayOnoMenuStretch()
        {
            if (SoundManager.Instance.GameplaySfx)
            {
                // Stretch plays one fixed clip instead of a random pick, and goes through
                // PlaySoundFX.
                SoundManager.Instance.PlaySoundFX(SoundManager.Instance.GameplaySfx.Ono_Stretch);
            }
        }
    }
}
