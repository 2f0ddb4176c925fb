/*
 * Thumbnail that answers a leftward swipe (direction -1). It raises the free-look request, plays
 * the zoom-out sound and signals the tutorial that the thumbnail was used.
 */
using JaltaTor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
    public class UIThumbnailGoToEnemies : UIThumbnailGoTo
    {
        public override void GoToFreeLook()
        {
            UIGameManager.Instance.OnGoToFreeLook?.Invoke();
            SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UIBattleZoomOut);
            ProgressionSystem.Instance.OnTutoThumbnailClicked?.Invoke();
        }

        protected override float GetSwipeDirection()
        {
            return -1;
        }
    }
}
