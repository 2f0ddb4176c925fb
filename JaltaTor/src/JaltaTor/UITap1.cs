/*
 * Two text prompts appear one after the other. Each fades in and scales up elastically from zero,
 * then fades out, with the second running 0.3s behind the first on unscaled time. Awake caches
 * their TextMeshPro components.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor
{
    public class UITap1 : UIPanel
    {
        [SerializeField] private RectTransform _tapImage;
        [SerializeField] private RectTransform _tapImage2;

        TextMeshProUGUI image;
        TextMeshProUGUI image2;
        protected override void Awake()
        {
            base.Awake();
            image = _tapImage.GetComponent<TextMeshProUGUI>();
            image2 = _tapImage2.GetComponent<TextMeshProUGUI>();
        }

        protected override Tween ShowTween
        {
            get
            {
                _tapImage.localScale = Vector2.zero;
                _tapImage2.localScale = Vector2.zero;
                _canvasGroup.alpha = 1;

                // Zero-length fades set alpha to 0 at once, so the texts start hidden even though
                // the canvas group is fully opaque.
                image.DOFade(0, 0);
                image2.DOFade(0, 0);

                var sequence = DOTween.Sequence();
                sequence.Insert(0, image.DOFade(1, 0.3f).SetEase(Ease.Linear));
                sequence.Insert(0.3f, image2.DOFade(1, 0.3f).SetEase(Ease.Linear));
                sequence.Insert(0.1f, _tapImage.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic));
                sequence.Insert(0.4f, _tapImage2.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic));
                // Text 1 fades in over 0–0.3s and out over 0.6–0.9s. Text 2 fades in over 0.3–0.6s
                // and out over 0.9–1.2s, so the sequence lasts 1.2s.
                sequence.Insert(0.6f, image.DOFade(0, 0.3f).SetEase(Ease.Linear));
                sequence.Insert(0.9f, image2.DOFade(0, 0.3f).SetEase(Ease.Linear));

                return sequence.SetUpdate(true);
            }
        }
    }
}
