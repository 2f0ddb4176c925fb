using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// One shot rating message. UIShootAccuracy activates it; FadeOut fades it away and turns it
    /// off, and the next activation shows it at full alpha again.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class ShootAccuracyText : MonoBehaviour
    {
        public float fadeTime = 0.3f;

        private CanvasGroup _canvasGroup;
        private Tween _fade;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            // A fade left running from the last message would turn this one off.
            _fade?.Kill();
            _canvasGroup.alpha = 1f;
        }

        public void FadeOut()
        {
            // Unscaled, like the panel's own fade, so it ends even when time is slowed.
            _fade = _canvasGroup.DOFade(0f, fadeTime).SetUpdate(true).OnComplete(() => gameObject.SetActive(false)).Play();
        }
    }
}
