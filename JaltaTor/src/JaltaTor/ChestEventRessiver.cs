/*
 * Plays three reward-box UI sounds through the SoundManager singleton, with one parameterless
 * public method per sound. Each method first checks that the manager's UISfx set is assigned and
 * does nothing if it is not. Otherwise it passes the matching clip to PlayUISound.
 */
using UnityEngine;

namespace JaltaTor
{
    public class ChestEventRessiver : MonoBehaviour
    {
        public void PlayBoxFall()
        {
            if (Singleton<SoundManager>.Instance.UISfx)
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIRewardBoxFall);
            }
        }

        public void PlayBoxOpen()
        {
            if (Singleton<SoundManager>.Instance.UISfx)
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIRewardBoxOpen);
            }
        }

        public void PlayBoxSpit()
        {
            if (Singleton<SoundManager>.Instance.UISfx)
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIRewardBoxSpit);
            }
        }
    }
}
