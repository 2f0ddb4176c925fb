/*
 * Holds battle camera framing settings as an editable asset. There is one CameraParameter per
 * subject: Tom, the raccoon, each one's projectile and each one's team. Free-look zoom and
 * projectile values sit alongside them. Each CameraParameter pairs a two-component orthographic
 * size with a screen anchor. MaxOrtho reduces the y components of all six to a single largest
 * value.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "CameraParameters", menuName = "Data/Camera/CameraBattleParameters", order = 1)]
    public class BattleCamParameters: ScriptableObject
    {
        [Header("Tom Cam Settings")]
        [SerializeField] private CameraParameter _tomCam;
        public CameraParameter Tom
        {
            get => _tomCam;
        }

        [Header("Raccoon Cam Settings")]
        [SerializeField] private CameraParameter _raccoonCam;
        public CameraParameter Raccoon
        {
            get => _raccoonCam;
        }

        [Header("Player Projectile Cam Settings")]
        [SerializeField] private CameraParameter _tomProjectileCam;
        public CameraParameter TomProjectile
        {
            get => _tomProjectileCam;
        }

        [Header("Raccoon Projectile Cam Settings")]
        [SerializeField] private CameraParameter _raccoonProjectileCam;
        public CameraParameter RaccoonProjectile
        {
            get => _raccoonProjectileCam;
        }

        [Header("Tom's team Cam Settings")]
        [SerializeField] private CameraParameter _tomTeamCam;
        public CameraParameter TomTeam
        {
            get => _tomTeamCam;
        }

        [Header("Raccoon's team Cam Settings")]
        [SerializeField] private CameraParameter _raccoonTeamCam;
        public CameraParameter RaccoonTeam
        {
            get => _raccoonTeamCam;
        }
        
        /// <summary>
        /// Get the maximal orthographic size of the battle cameras
        /// </summary>
        public float MaxOrtho()
        {
            // Nested Mathf.Max compares only the y component of all six parameters and ignores x;
            // for example, y values 3, 4, 5, 3, 6 and 2 give 6.
            return Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Max(_tomCam.OSize.y, _tomProjectileCam.OSize.y),
                _tomTeamCam.OSize.y), _raccoonCam.OSize.y), _raccoonProjectileCam.OSize.y), _raccoonTeamCam.OSize.y);
        }

        [Header("Free Look Settings")]
        [SerializeField] private float _scrollSpeed = 1.25f;
        [SerializeField] private float _maxFreeLookOrthoSize = 8f;
        [SerializeField] private float _dezoomTime = 0.2f;
        public float ScrollSpeed
        {
            get => _scrollSpeed;
        }
        public float MaxFreeLookOrthoSize
        {
            get => _maxFreeLookOrthoSize;
        }
        public float DezoomTime
        {
            get => _dezoomTime;
        }

        [Header("Projectile Settings")]
        [SerializeField] private float _registrationProjectileSpeed = 1f;
        public float RegistrationProjectileSpeed
        {
            get => _registrationProjectileSpeed;
        }

        [System.Serializable]
        public class CameraParameter
        {
            /// <summary>
            /// Both components default to 3; the Min attribute keeps inspector-entered values at
            /// 0.01 or above.
            /// </summary>
            [SerializeField] [Min(0.01f)] private Vector2 _orthoSize = new Vector2(3f, 3f);
            public Vector2 OSize
            {
                get => _orthoSize;
                // Because this object lives inside a ScriptableObject asset, a runtime write here
                // is seen by everything referencing the same asset instance.
                set => _orthoSize = value;
            }
            /// <summary>
            /// Unlike _screenY, this field is public, so code can write it directly even though
            /// ScreenX is read-only; Range limits only inspector input.
            /// </summary>
            [SerializeField] [Range(0.01f, 1f)] public float _screenX = 0.5f;
            public float ScreenX
            {
                get => _screenX;
            }
            [SerializeField] [Range(0.01f, 1f)] private float _screenY = 0.5f;
            public float ScreenY
            {
                get => _screenY;
            }
        }
    }
}
