/*
 * Pulses the object's scale endlessly while enabled: OnEnable starts an elastic yoyo tween toward
 * _bumpFactor times one, and OnDisable kills it.
 */
using DG.Tweening;
using UnityEngine;
namespace JaltaTor
{
    public class BumpyEffect : MonoBehaviour
    {
        [SerializeField] float _bumpSpeed = 1f;
        [SerializeField] float _bumpFactor = 1.1f;
        [SerializeField] Tween _bumpyTweener;

        public void OnEnable()
        {
             // Example: factor 1.1 and speed 1 scale toward 1.1 over one second, then back,
             // forever.
             _bumpyTweener = gameObject.transform.DOScale(Vector3.one * _bumpFactor, _bumpSpeed)
                    .SetEase(Ease.InElastic)
                    .SetLoops(-1, LoopType.Yoyo)
                    .Play();
        }
        public void OnDisable()
        {
            if (_bumpyTweener != null)
                _bumpyTweener.Kill();
            _bumpyTweener = null;
        }
    }
}
