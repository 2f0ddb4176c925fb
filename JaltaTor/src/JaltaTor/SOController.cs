/*
 * Abstract asset base for touch control schemes. Subclasses take begin, move and end positions,
 * update the shared direction, strength, camera and angle state, and raise the events declared
 * here, which PlayerController forwards.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    public abstract class SOController : ScriptableObject
    {
        public Action<float> OnCameraLerpChanged;
        public Action<float> OnMovementUpdated;
        
        public Action<Vector3, float, float, bool> OnAimingUpdated;
        public Action<bool> CanAimChanged;
        
        public Action<Vector3, float, float, bool> OnMovementEnded;
        public Action OnMovementBegin;

        public Action OnMinimumMagnetude;
        public Action OnNoMagnetude;

        [SerializeField]
        protected float StrengthSensitivity = 1.2f;
 
        [SerializeField]
        protected float CameraSensitivity = 1.2f;

        /// <summary>
        /// Strength needed to fire
        /// </summary>
        [SerializeField]
        protected float FireLimit  = 0.3f;

        [SerializeField]
        protected float MinAngle = -45;
        
        [SerializeField]
        protected float MaxAngle = 90;

        /// <summary>
        /// Radius, in screen-height units, within which SwingSOController accepts a touch around
        /// the player; 0.15 on a 1920-pixel-high screen is 288 pixels.
        /// </summary>
        [SerializeField]
        protected float TouchDistance = 0.15f;
        protected Vector2 StartPosition;

        public Vector2 Direction { get; protected set; }
        public Vector2 OpposedDirection { get; protected set; }
        
        public float NormalizedStrength { get; protected set; }
        public float NormalizedCameraLerp { get; protected set; }
        
        public float CurrentAngle { get; protected set; }

        /// <summary>
        /// Depends only on CurrentAngle; with the defaults, angles between -45 and 90 count as
        /// fireable.
        /// </summary>
        public bool CanFire => MathExt.IsWithin(CurrentAngle, new RangeFloat(MinAngle, MaxAngle));
        protected bool CanAim
        {
            get => _canAim;
            set
            {
                // The early return makes CanAimChanged fire only on real transitions, not on every
                // move recomputing the same value.
                if (_canAim == value)
                    return;
                
                _canAim = value;
                CanAimChanged?.Invoke(_canAim);
            }
        }

        private bool _canAim;
        private float _cameraLerp;

        public abstract void PrepareController();
        public abstract void Begin(Vector2 startTouchPosition);
        public abstract void Moved(Vector2 updatedTouchPosition);
        public abstract void Ended(Vector2 endTouchPosition);
        public abstract void OnUpdate();
    }
}
