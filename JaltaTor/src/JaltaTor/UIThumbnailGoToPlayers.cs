/*
 * Thumbnail that answers a rightward swipe (direction 1). It raises the free-look request, resets
 * the battle state's consecutive-battle counter to zero, plays the zoom-in sound and stops the
 * animation sound.
 */
using JaltaTor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
    public class UIThumbnailGoToPlayers : UIThumbnailGoTo
    {
        public override void GoToFreeLook()
        {
            UIGameManager.Instance.OnGoToFreeLook?.Invoke();
            GameManager.Instance.BattleState.ConsecutiveBattleWithoutScoot = 0;
            SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UIBattleZoomIn);
            SoundManager.Instance.StopAnimationSound();
        }

        protected override float GetSwipeDirection()
        {
            return 1;
        }
    }
}
