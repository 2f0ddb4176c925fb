/*
 * Drag-to-aim control that accepts a touch only if it starts near the player on screen. Dragging
 * derives a direction, strength, camera lerp and angle, and releasing reports the last values
 * through OnMovementEnded.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(menuName = "Controller/SwingController")]
    public class SwingSOController : SOController
    {
        private bool _validTouch;
        private bool playBendingSound = false;
        private float previousMagnitude = 0.0f;

        public override void Begin(Vector2 startTouchPosition)
        {
            var playerPosition = PlayerManager.Instance.GetOwner().transform.position + Vector3.up * 0.5f;
            // The point half a unit above the player is projected and divided by Screen.height to
            // match InputManager's units; the depth is dropped when used as a Vector2.
            var touchDelta = Camera.main.WorldToScreenPoint(playerPosition) / Screen.height;

            _validTouch = Vector2.Distance(startTouchPosition, touchDelta) <= TouchDistance;
            if (!_validTouch)
            {
                return;
            }

            StartPosition = startTouchPosition;
            OnMovementBegin?.Invoke();
        }

        public override void Moved(Vector2 updatedTouchPosition)
        {
            if (!_validTouch)
            {
                return;
            }

            Direction = updatedTouchPosition - StartPosition;
            // Taken before the y flip below, so it points opposite the raw screen-space drag.
            OpposedDirection = -Direction.normalized;
            Direction = new Vector2(Direction.x, -Direction.y);

            // Strength
            var normalizedStrength = Mathf.Clamp01(Direction.magnitude * 2 * StrengthSensitivity);
            // Remaps so FireLimit becomes 0 and 1 stays 1: a drag of 0.2 with sensitivity 1.2
            // gives 0.48, then (0.48 - 0.3) / 0.7 ≈ 0.26.
            NormalizedStrength = Mathf.InverseLerp(FireLimit, 1, normalizedStrength);

            // Camera
            var normalizedCameraLerp = Mathf.Clamp01(Direction.magnitude * 2 * CameraSensitivity);
            NormalizedCameraLerp = Mathf.InverseLerp(FireLimit * (CameraSensitivity / StrengthSensitivity), 1, normalizedCameraLerp);
            OnCameraLerpChanged?.Invoke(NormalizedCameraLerp);

            // Raises OnMinimumMagnetude once when the drag length starts changing and
            // OnNoMagnetude once when it holds still; previousMagnitude carries over between
            // touches.
            if (Mathf.Approximately(previousMagnitude, Direction.magnitude))
            {
                if (playBendingSound)
                {
                    playBendingSound = false;
                    OnNoMagnetude?.Invoke();
                }
            }
            else if (!playBendingSound)
            {
                playBendingSound = true;
                OnMinimumMagnetude?.Invoke();
            }

            previousMagnitude = Direction.magnitude;
            
            // Angle
            if (Direction.magnitude < 0.01f)
            {
                CurrentAngle = 0f;
            }
            else
            {
                CurrentAngle = Vector3Ext.AngleNegative(Vector3.right * -1f, Direction, Vector3.back);
            }

            // Compares the clamped raw strength, before the remap, so aiming events begin once the
            // drag passes FireLimit.
            CanAim = normalizedStrength > FireLimit;
            if (CanAim)
            {
                OnAimingUpdated?.Invoke(OpposedDirection, NormalizedStrength, CurrentAngle, CanFire);
                OnMovementUpdated?.Invoke(CurrentAngle * -1f);
            }
        }

        public override void Ended(Vector2 endTouchPosition)
        {
            if (!_validTouch)
            {
                return;
            }
            
            // Raised on every valid release even when CanAim is false, carrying the last values
            // from Moved.
            OnMovementEnded?.Invoke(OpposedDirection, NormalizedStrength, CurrentAngle, CanFire);
            playBendingSound = false;
            OnNoMagnetude?.Invoke();
        }

        public override void OnUpdate() { }

        public override void PrepareController() {}
    }
}
