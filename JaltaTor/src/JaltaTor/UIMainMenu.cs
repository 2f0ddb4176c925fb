/*
 * Main menu panel that gives the character-selection button as its focus point and handles that
 * button's press.
 */
using JaltaTor;
using UnityEngine;

namespace JaltaTor
{
    public class UIMainMenu : UIPanel, IFocusable
    {

        public GameObject characterSelectionBtn;

        public Vector2 GetFocusableElement(int index = 0)
        {
            // The index argument is ignored. The point is the button's projected position with 50
            // subtracted on y.
            return ScreenInformation.Instance.WorldToScreenPoint(characterSelectionBtn.transform.position) - new Vector2(0, 50);
        }

        public void OnCharacterSelectionButton()
        {
            if (BuildingCarouselManager.Instance.TweenCameraMoveRegionIsPlaying) return;
            UIMenuManager.Instance.OnCharacterSelectionStateRequested?.Invoke();
            SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UIButtonOpen);
            ProgressionSystem.Instance.OnTutoCarouselOpen?.Invoke();
        }
    }
}
