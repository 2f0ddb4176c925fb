/*
 * Quit-confirmation popup that pauses the game while open. OpenPopUp saves and zeroes
 * Time.timeScale, raises the panel and pauses sounds; ClosePopUp restores them. Hide and QuitGame
 * both close the popup first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor
{
    public class UIQuitGame : UIPanel
    {
        [SerializeField] private GameObject closePanel;

        private float _previousTimeScaleValue;
        /// <summary>
        /// Guards both methods, so a repeated open cannot overwrite the saved time scale with 0,
        /// and a close without an open leaves time scale untouched.
        /// </summary>
        private bool _isOpen;

        protected override void Awake()
        {
            base.Awake();
            closePanel.SetActive(false);
        }

        public override void Hide()
        {
            base.Hide();
            ClosePopUp();
        }

        public void OpenPopUp()
        {
            if (_isOpen)
                return;

            _isOpen = true;
            _previousTimeScaleValue = Time.timeScale;
            Time.timeScale = 0;
            closePanel.SetActive(true);
            // Moving to the last sibling draws this panel above its siblings.
            this.transform.SetAsLastSibling();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<SoundManager>.Instance.PauseAllSound();
        }

        public void ClosePopUp()
        {
            if (!_isOpen)
                return;

            _isOpen = false;
            Time.timeScale = _previousTimeScaleValue;
            closePanel.SetActive(false);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonClose);
            Singleton<SoundManager>.Instance.UnPauseAllSound();
        }

        public void QuitGame()
        {
            ClosePopUp();

            Singleton<JALNERIA>.Instance.QuitGame();
        }
    }
}
