/*
 * Spins the wheel's parts endlessly while the object is enabled, starting from identity rotation
 * each time it is enabled again.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class RunningWheel : MonoBehaviour
    { 
        [SerializeField] Transform _rollingPart;
        [SerializeField] Transform _background;

        Tween _tweenRollingPart;
        Tween _tweenBackground;

        void OnEnable()
        {
            _rollingPart.transform.rotation = Quaternion.identity;
            _background.transform.rotation = Quaternion.identity;
            // Incremental loops add another −60° every second, so the rolling part keeps turning
            // instead of snapping back.
            _tweenRollingPart = _rollingPart.DORotate(Vector3.forward * -60, 1, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental);
            _tweenBackground = _background.DORotate(Vector3.forward * 360, 1, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        }

        void OnDisable()
        {
            // Kills both tweens so a later OnEnable doesn't stack new loops on old ones.
            _tweenRollingPart.Kill(false);
            _tweenBackground.Kill(false);
        }
    }
}
