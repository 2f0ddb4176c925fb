/*
 * Runs the menu camera rig: virtual cameras looked up by ECameraMenuId, a lens size fitted to the
 * screen ratio, and a tweened pan of a follow anchor. SingletonAwake fills the id lookup, Start
 * enables the brain and caches the state-driven camera, and Init loads MenuCamParameters and
 * resizes the Custom camera, so it needs the lookup built first. FocusOn and IsCameraMoving share
 * the stored move tween so callers can wait for a pan to end.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class CameraMenuManager : Singleton<CameraMenuManager>
    {
        private Dictionary<ECameraMenuId, CinemachineVirtualCamera> dicoCamera = new Dictionary<ECameraMenuId, CinemachineVirtualCamera>();

        [Serializable]
        public class DirtyDicoCam
        {
            [SerializeField]
            public ECameraMenuId CameraId;
            [SerializeField]
            public CinemachineVirtualCamera Camera;
        }

        private MenuCamParameters _menuCamParameters;
        public MenuCamParameters MenuCamParameters => _menuCamParameters;

        public List<DirtyDicoCam> ListCamera;
        public Transform customTranformFollow;
        public Transform transformJustOpened;

        CinemachineStateDrivenCamera _cinemachineStateDrivenCamera;

        public CameraMenuManager() : base(false)
        {
        }

        public void Init()
        {
            _menuCamParameters = Singleton<DataManager>.Instance.MemoryData.GetMenuCameraData();
            RecaclulateOrthographiqueSize();
        }
        
        /// <summary>
        /// Maps the screen ratio to 0 at 4:3 and 1 at 16:9, then interpolates the lens size between
        /// the asset's two values. Mathf.Lerp clamps, so ratios outside that range use the nearer
        /// end. Example with the defaults 7.42 and 5.9 and a ratio of 1.5556, midway, the size is
        /// 6.66.
        /// </summary>
        private void RecaclulateOrthographiqueSize()
        {
            float ratio16to9 = 16f / 9f;
            float ratio4to3 = 4f / 3f;
            float ratioOscreen = (ScreenInformation.Ratio - ratio4to3) / (ratio16to9 - ratio4to3);

            var camSizeOfScreen = Mathf.Lerp(MenuCamParameters.OrthographicCamSize_4_3, MenuCamParameters.OrthographicCamSize_16_9,ratioOscreen );
            this.GetCam(ECameraMenuId.Custom).m_Lens.OrthographicSize = camSizeOfScreen;
        }

        protected override void SingletonAwake()
        {
            foreach (var i in ListCamera)
            {
                this.dicoCamera.Add(i.CameraId, i.Camera);
            }

            ListCamera.Clear();
        }

        private void Start()
        {
            Camera.main.GetComponent<CinemachineBrain>().enabled = true;
            _cinemachineStateDrivenCamera = GetComponentInChildren<CinemachineStateDrivenCamera>();
        }

        public bool IsRecentered => _cinemachineStateDrivenCamera.IsBlending == false;

        public void Refresh(ECameraMenuId CameraId, Transform transformToFollow = null)
        {
            GetCam(CameraId).Follow = transformToFollow;
        }

        CinemachineVirtualCamera GetCam(ECameraMenuId cameraId)
        {
            dicoCamera.TryGetValue(cameraId, out var cam);
            if (cam == null)
            {
                JALNERIA.LogError($"{cameraId} called but not found");
            }

            return cam;
        }

        DG.Tweening.Tween translatingCamera;

        /// <summary>
        /// Pans transformJustOpened to newPos over one second, with z set to 0.
        /// </summary>
        public void FocusOn(Vector3 newPos)
        {
            translatingCamera = transformJustOpened.DOMove(new Vector3(newPos.x, newPos.y), 1);
        }

        /// <summary>
        /// True while the latest FocusOn tween is alive and playing, and false before any pan.
        /// </summary>
        public bool IsCameraMoving => translatingCamera!=null && translatingCamera.active && translatingCamera.IsPlaying();
    }
}
