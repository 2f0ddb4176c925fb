/*
 * Each frame, hands the far camera to every CloudMovement under this object so each cloud can
 * update its position from it. Clouds and camera are looked up once in Start, so CloudMovement
 * children added later are not updated.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace JaltaTor
{
    public class BackgroundSceneVisualHandler : Singleton<BackgroundSceneVisualHandler>
    {
        private CloudMovement[] _cloudMovement;
        private Camera _farCamera;

        public BackgroundSceneVisualHandler() : base(false)
        {
        }

        private void Start()
        {
            _cloudMovement = GetComponentsInChildren<CloudMovement>();
            _farCamera = CameraManager.Instance.Cameras.farCamera;
        }

        private void Update()
        {
            for (int i = 0; i < _cloudMovement.Length; i++)
            {
                _cloudMovement[i].UpdateCloudPosition(_farCamera);
            }
        }
    }
}
