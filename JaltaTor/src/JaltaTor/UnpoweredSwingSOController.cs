/*
 * Control scheme without strength: any touch is accepted, dragging only sets an angle clamped to
 * MinAngle..MaxAngle, and every aim and end event reports strength 1 and canFire true.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(menuName = "Controller/UnwpoweredSwingController")]
    public class UnpoweredSwingSoController : SOController
    {
        public override void Begin(Vector2 startTouchPosition)
        {
            StartPosition = startTouchPosition;
            OnMovementBegin?.Invoke();
            // Raised directly rather than through the CanAim setter, so it fires on every touch
            // begin.
            CanAimChanged?.Invoke(true);
        }

        public override void Moved(Vector2 updatedTouchPosition)
        {
            Direction = updatedTouchPosition - StartPosition;
            OpposedDirection = -Direction.normalized;
            Direction = new Vector2(Direction.x, -Direction.y);

            // Angle
            if (Direction.magnitude < 0.01f)
            {
                CurrentAngle = 0f;
            }
            else
            {
                CurrentAngle = Vector3Ext.AngleNegative(Vector3.right * -1f, Direction, Vector3.back);
            }

            // Example: a computed 120 degrees with MaxAngle 90 becomes 90.
            CurrentAngle = Mathf.Clamp(CurrentAngle, MinAngle, MaxAngle);
            OnAimingUpdated?.Invoke(OpposedDirection, 1f, CurrentAngle, true);
            OnMovementUpdated?.Invoke(CurrentAngle * -1f);
        }

        public override void Ended(Vector2 endTouchPosition)
        {
            // A release with no move reports whatever Moved last stored.
            OnMovementEnded?.Invoke(OpposedDirection, 1f, CurrentAngle, true);
        }

        public override void OnUpdate() { }

        public override void PrepareController() {}
    }
}
