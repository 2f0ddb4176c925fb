/*
 * Drives one fish's endless jump loop with a DOTween sequence. Awake registers the fish with the
 * FishManager singleton. Init must run before Behave: it records the current position as home and
 * copies the timing from a FishData. Behave then loops forever through a snap back home, a jump
 * that lands on that same point, and a pause. Kill stops the loop.
 */
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
    public class FishBehavior : MonoBehaviour
    {
        public float duration = 2f;
        public float strength = 2f;
        public float interval = 1f;

        private Sequence behavior;
        private Vector3 originalPos;

        public AnimationCurve animationCurve;

        private Rigidbody2D rb;

        public void Awake()
        {
            rb = GetComponent<Rigidbody2D>();
            Singleton<FishManager>.Instance.Register(this);
        }

        public void Init(FishData fd)
        {
            originalPos = transform.position;
            duration = fd.Duration;
            strength = fd.Strength;
            interval = fd.Interval;
        }

        public void Kill()
        {
            if (behavior != null)
            {
                behavior.Kill();
            }
            behavior = null;
        }

        public void Behave()
        {
            // Killing any earlier sequence first means calling Behave again restarts the loop
            // instead of running two loops at once.
            if (behavior != null)
            {
                behavior.Kill();
            }
            behavior = DOTween.Sequence();
            behavior.AppendCallback(() => { transform.position = originalPos; });
            // The jump power is strength divided by duration. With the FishData defaults of 4 and
            // 2.5 that gives 1.6. The end point is originalPos, so the fish lands where it took
            // off.
            behavior.Append(rb.DOJump(new Vector3(originalPos.x, originalPos.y, originalPos.z), strength / duration, -1, duration).SetEase(animationCurve));
            behavior.AppendInterval(interval);
            // A loop count of -1 repeats forever. The opening callback puts the fish back home at
            // the start of each cycle.
            behavior.SetLoops(-1, LoopType.Restart);
            behavior.Play();
        }

    }

}
