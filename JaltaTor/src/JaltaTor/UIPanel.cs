using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    /// <summary>
    /// Base of every menu and battle panel. Show activates the panel and fades its CanvasGroup in
    /// with ShowTween; Hide fades it out with HideTween and deactivates it at the end. Only a
    /// shown panel takes input.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class UIPanel : MonoBehaviour
    {
        /// <summary>
        /// Full fade duration; the default tweens scale it by the alpha still to cover.
        /// </summary>
        public float FadeTime = 0.5f;
        public Ease FadeEase = Ease.Linear;

        protected CanvasGroup _canvasGroup;
        protected bool _isShown = false;

        /// <summary>
        /// Tutorial focus: an override-sorting canvas and its raycaster that a panel adds on one
        /// button to lift it above the tutorial overlay. Removed when the panel hides or one of
        /// its registered buttons is pressed.
        /// </summary>
        protected Canvas fakeCanvas;
        protected GraphicRaycaster fakeGraphicRaycaster;

        private Tween _tween;

        public CanvasGroup CanvasGroup
        {
            get { return _canvasGroup; }
        }

        /// <summary>
        /// Fades in from the current alpha, so a half-visible panel takes half of FadeTime.
        /// </summary>
        protected virtual Tween ShowTween
        {
            get { return _canvasGroup.DOFade(1f, (1f - _canvasGroup.alpha) * FadeTime).SetEase(FadeEase); }
        }

        protected virtual Tween HideTween
        {
            get { return _canvasGroup.DOFade(0f, _canvasGroup.alpha * FadeTime).SetEase(FadeEase); }
        }

        /// <summary>
        /// Panels start hidden: alpha 0, no input.
        /// </summary>
        protected virtual void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            RegisterAllButtons();
        }

        public virtual void Show()
        {
            // Activating first runs Awake on a panel that was never active, so _canvasGroup is set
            // before ShowTween reads it.
            gameObject.SetActive(true);
            _isShown = true;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            // Killing without completing drops a running hide, so it cannot deactivate the panel.
            _tween.Kill();
            _tween = ShowTween;
            // Played here because some states turn DOTween's autoplay off.
            _tween?.Play();
        }

        public virtual void Hide()
        {
            _isShown = false;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            RemoveFocus();
            _tween.Kill();
            _tween = HideTween;
            if (_tween == null)
            {
                gameObject.SetActive(false);
                return;
            }
            _tween.OnComplete(() => gameObject.SetActive(false)).Play();
        }

        /// <summary>
        /// Called when a battle or the menu is set up again; panels rebind their data here.
        /// </summary>
        public virtual void ResetPanel()
        {
        }

        /// <summary>
        /// The panel's back action: raises OnPreviousButton on the manager of the scene the panel
        /// lives in. Menu and battle are separate scenes, so only one of the two managers exists.
        /// </summary>
        public void Close()
        {
            if (Singleton<UIGameManager>.IsInstantiated)
            {
                Singleton<UIGameManager>.Instance.OnPreviousButton?.Invoke();
            }
            else if (Singleton<UIMenuManager>.IsInstantiated)
            {
                Singleton<UIMenuManager>.Instance.OnPreviousButton?.Invoke();
            }
        }

        /// <summary>
        /// Makes every button under the panel drop the tutorial focus when pressed. Panels call it
        /// again after building new buttons; a button already registered is not hooked twice.
        /// </summary>
        protected void RegisterAllButtons()
        {
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                button.onClick.RemoveListener(RemoveFocus);
                button.onClick.AddListener(RemoveFocus);
            }
        }

        private void RemoveFocus()
        {
            // The raycaster goes first, since it needs the canvas on its object.
            if (fakeGraphicRaycaster != null) Destroy(fakeGraphicRaycaster);
            if (fakeCanvas != null) Destroy(fakeCanvas);
        }
    }
}
