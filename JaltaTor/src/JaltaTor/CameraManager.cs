/*
 * Drives the battle camera rig: Cinemachine virtual cameras looked up by ECameraId, three target
 * groups framing players, enemies and pooled projectiles, a noise-based screen shake, a 2D
 * confiner and free-look zoom. SingletonAwake copies the inspector list into the dictionary that
 * GetCam serves. Start wires the brain, confiner, state-driven camera and fixed-size target
 * arrays. Init then applies BattleCamParameters to each camera, and it reads what Start assigned,
 * so it has to run after Start. The other methods move shared follow anchors or change lens size
 * and offsets, with CalculateOffset turning a screen-fraction placement into a world-space camera
 * offset.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using MoreMountains.Tools;
using JaltaTor.Terrain.Ground;
using UnityEngine;

namespace JaltaTor
{
    public class CameraManager : Singleton<CameraManager>
    {
        /// <summary>
        /// Filled once in SingletonAwake from ListCamera, and the only lookup GetCam uses
        /// afterwards.
        /// </summary>
        private Dictionary<ECameraId, CinemachineVirtualCamera> dicoCamera = new Dictionary<ECameraId, CinemachineVirtualCamera>();

        /// <summary>
        /// Serializable pair so the inspector can edit the camera list; SingletonAwake reads these
        /// into dicoCamera and then clears the list.
        /// </summary>
        [Serializable]
        public class DirtyDicoCam
        {
            [SerializeField]
            public ECameraId CameraId;
            [SerializeField]
            public CinemachineVirtualCamera Camera;
        }

        private BattleCamParameters _battleCamParam;
        public BattleCamParameters battleParameters => _battleCamParam;

        public List<DirtyDicoCam> ListCamera;
        FadeCamera _cameraFadeEffect;
        public FadeCamera CameraFadeEffect => _cameraFadeEffect;
        CinemachineConfiner _cameraConfiner;
        /// <summary>
        /// Noise stage of the TomProjectile camera, fetched in SingletonAwake; ShakeCamera drives
        /// its gains.
        /// </summary>
        public CinemachineBasicMultiChannelPerlin projectileAbitiltyShake;

        CameraParallax _cameras;
        public CameraParallax Cameras => _cameras;

        /// <summary>
        /// Shared follow anchor that SpecCam moves for every camera id except Dancing.
        /// </summary>
        public Transform customTranformFollow;

        /// <summary>
        /// Follow anchor that SpecCam moves only for the Dancing id, so that camera can hold a
        /// position separate from the others.
        /// </summary>
        public Transform customTranformFollow2;

        /// <summary>
        /// Fixed slot counts for the three target groups, allocated once in Start; the player list,
        /// the enemy list and the projectile ring must fit inside them.
        /// </summary>
        public const int POOLPROJECTILESIZE = 25;
        public const int RACCONSIZE = 15;
        public const int PLAYERSTARGETSIZE = 4;

        /// <summary>
        /// Radius 0 frames each target by its position alone, with no extra margin around it.
        /// </summary>
        private const float TARGETDEFAULT_RADIUS = 0f;
        private const float PROJECTILEDEFAULT_RADIUS = 0f;

        /// <summary>
        /// A weight of 0 keeps a slot in the target group but leaves it out of framing; 1 counts it
        /// fully.
        /// </summary>
        private const int WEIGHT_ZERO = 0;
        private const int WEIGHT_ONE = 1;

        private Tween shakeTween;
        /// <summary>
        /// ShakeCamera multiplies the caller's frequency by this, so a frequency of 2 starts the
        /// noise at a frequency gain of 14.
        /// </summary>
        private const float FREQUENCY_SHAKE_BASE = 7f;

        CinemachineVirtualCamera AimingCinimachineCamera;
        private CinemachineStateDrivenCamera _cinemachineStateDrivenCamera;
        public CinemachineTargetGroup TomTeamTG;
        public CinemachineTargetGroup RaccoonTeamTG;
        public CinemachineTargetGroup ProjectileTG;

        /// <summary>
        /// Aiming zoom range, copied from Tom.OSize in Init and walked by UpdateAimingCamera.
        /// </summary>
        float minOrthoAim;
        float maxOrthoAim;

        public CameraManager() : base(false)
        {
        }

        /// <summary>
        /// For every parameter set, OSize.x is the minimum and OSize.y the maximum orthographic
        /// size. Single-target cameras get a fixed lens of OSize.x. Team and projectile cameras get
        /// the min–max range on their framing transposer so they can zoom to fit their group. Each
        /// offset is computed at OSize.x.
        /// </summary>
        public void Init(BattleCamParameters battleCamParameters)
        {
            _battleCamParam = battleCamParameters;

            _cinemachineStateDrivenCamera.m_CustomBlends = Singleton<DataManager>.Instance.MemoryData.GetCMBlends();

            GetCam(ECameraId.Tom).m_Lens.OrthographicSize = _battleCamParam.Tom.OSize.x;
            GetCam(ECameraId.Tom).GetCinemachineComponent<CinemachineFramingTransposer>();
            GetCam(ECameraId.Tom).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.Tom.OSize.x,
                _battleCamParam.Tom.ScreenX, _battleCamParam.Tom.ScreenY);


            GetCam(ECameraId.Raccoon).m_Lens.OrthographicSize = _battleCamParam.Raccoon.OSize.x;
            GetCam(ECameraId.Raccoon).GetCinemachineComponent<CinemachineFramingTransposer>();
            GetCam(ECameraId.Raccoon).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.Raccoon.OSize.x,
                _battleCamParam.Raccoon.ScreenX, _battleCamParam.Raccoon.ScreenY);

            // The Tom aiming camera reuses the Tom parameters, starting at the minimum of its zoom
            // range.
            minOrthoAim = _battleCamParam.Tom.OSize.x;
            maxOrthoAim = _battleCamParam.Tom.OSize.y;
            GetCam(ECameraId.TomAiming).m_Lens.OrthographicSize = minOrthoAim;
            GetCam(ECameraId.TomAiming).GetCinemachineComponent<CinemachineFramingTransposer>();
            GetCam(ECameraId.TomAiming).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(minOrthoAim,
                _battleCamParam.Tom.ScreenX, _battleCamParam.Tom.ScreenY);

            GetCam(ECameraId.RaccoonAiming).m_Lens.OrthographicSize = _battleCamParam.Raccoon.OSize.x;
            GetCam(ECameraId.RaccoonAiming).GetCinemachineComponent<CinemachineFramingTransposer>();
            GetCam(ECameraId.RaccoonAiming).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.Raccoon.OSize.x,
                _battleCamParam.Raccoon.ScreenX, _battleCamParam.Raccoon.ScreenY);

            var framingComponentTomTeam = GetCam(ECameraId.TomTeam).GetCinemachineComponent<CinemachineFramingTransposer>();
            framingComponentTomTeam.m_MinimumOrthoSize = _battleCamParam.TomTeam.OSize.x;
            framingComponentTomTeam.m_MaximumOrthoSize = _battleCamParam.TomTeam.OSize.y;
            GetCam(ECameraId.TomTeam).GetComponent<CinemachineCameraOffset>().m_Offset =CalculateOffset(_battleCamParam.TomTeam.OSize.x,
                _battleCamParam.TomTeam.ScreenX, _battleCamParam.TomTeam.ScreenY);

            var framingComponentRacTeam = GetCam(ECameraId.RaccoonTeam).GetCinemachineComponent<CinemachineFramingTransposer>();
            framingComponentRacTeam.m_MinimumOrthoSize = _battleCamParam.RaccoonTeam.OSize.x;
            framingComponentRacTeam.m_MaximumOrthoSize = _battleCamParam.RaccoonTeam.OSize.y;
            GetCam(ECameraId.RaccoonTeam).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.RaccoonTeam.OSize.x,
                _battleCamParam.RaccoonTeam.ScreenX, _battleCamParam.RaccoonTeam.ScreenY);


            var framingComponentTomProj = GetCam(ECameraId.TomProjectile).GetCinemachineComponent<CinemachineFramingTransposer>();
            framingComponentTomProj.m_MinimumOrthoSize = _battleCamParam.TomProjectile.OSize.x;
            framingComponentTomProj.m_MaximumOrthoSize = _battleCamParam.TomProjectile.OSize.y;
            GetCam(ECameraId.TomProjectile).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.TomProjectile.OSize.x,
                _battleCamParam.TomProjectile.ScreenX, _battleCamParam.TomProjectile.ScreenY);

            var framingComponentRaccProj = GetCam(ECameraId.RaccoonProjectile).GetCinemachineComponent<CinemachineFramingTransposer>();
            framingComponentRaccProj.m_MinimumOrthoSize = _battleCamParam.RaccoonProjectile.OSize.x;
            framingComponentRaccProj.m_MaximumOrthoSize = _battleCamParam.RaccoonProjectile.OSize.y;
            GetCam(ECameraId.RaccoonProjectile).GetComponent<CinemachineCameraOffset>().m_Offset = CalculateOffset(_battleCamParam.RaccoonProjectile.OSize.x,
                _battleCamParam.RaccoonProjectile.ScreenX, _battleCamParam.RaccoonProjectile.ScreenY);


        }

        /// <summary>
        /// Sets the noise amplitude and starting frequency, then tweens only the frequency linearly
        /// to 0 over duration seconds, leaving the amplitude at the given value. Independent update
        /// keeps the shake on real time even when Time.timeScale changes. The tween is kept in
        /// shakeTween so OnDestroy can kill it.
        /// </summary>
        public void ShakeCamera(float amplitude, float frequency, float duration)
        {
            projectileAbitiltyShake.m_AmplitudeGain = amplitude;
            projectileAbitiltyShake.m_FrequencyGain = FREQUENCY_SHAKE_BASE * frequency;

            shakeTween = DOTween.To(() => projectileAbitiltyShake.m_FrequencyGain, x => projectileAbitiltyShake.m_FrequencyGain = x, 0f, duration)
                .SetEase(Ease.Linear)
                .SetUpdate(isIndependentUpdate: true);

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.ShakeScreenSound);
        }

        /// <summary>
        /// Tweens the FreeLook lens toward its current size plus deltaMagnitudeDiff over
        /// DezoomTime. The target is fixed at call time, and each step is clamped between
        /// Tom.OSize.x and MaxFreeLookOrthoSize. Example: size 8, delta 3, max 10 tweens toward 11,
        /// but the applied size stops at 10. A negative delta zooms in.
        /// </summary>
        public void Dezoom(float deltaMagnitudeDiff)
        {
            DOTween.To(() => GetCam(ECameraId.FreeLook).m_Lens.OrthographicSize,
                x => GetCam(ECameraId.FreeLook).m_Lens.OrthographicSize = Mathf.Clamp(x, _battleCamParam.Tom.OSize.x, _battleCamParam.MaxFreeLookOrthoSize),
                GetCam(ECameraId.FreeLook).m_Lens.OrthographicSize + deltaMagnitudeDiff,
                _battleCamParam.DezoomTime);
        }

        /// <summary>
        /// Builds the id lookup before anything can call GetCam; Dictionary.Add throws if the list
        /// holds the same CameraId twice. The TomAiming camera is also kept in its own field for
        /// the aiming methods.
        /// </summary>
        protected override void SingletonAwake()
        {
            RegisterCameraParallax();
            foreach (var i in ListCamera)
            {
                if (i.CameraId == ECameraId.TomAiming)
                {
                    AimingCinimachineCamera = i.Camera;
                }

                this.dicoCamera.Add(i.CameraId, i.Camera);
            }

            // Must come after the loop, since GetCam reads the dictionary the loop fills.
            projectileAbitiltyShake = GetCam(ECameraId.TomProjectile).GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

            // After this the dictionary is the only record of the cameras.
            ListCamera.Clear();
        }

        /// <summary>
        /// Enables the main camera's brain and caches the confiner and state-driven camera from
        /// children. Target arrays are created here at fixed sizes, so ResetPlayers, ResetRaccoons
        /// and RegisterProjectile depend on Start having run. The tweens array gets one entry per
        /// projectile slot so their indices match.
        /// </summary>
        private void Start()
        {
            Camera.main.GetComponent<CinemachineBrain>().enabled = true;
            _cameraConfiner = GetComponentInChildren<CinemachineConfiner>();
            _cinemachineStateDrivenCamera = GetComponentInChildren<CinemachineStateDrivenCamera>();

            TomTeamTG.m_Targets = new CinemachineTargetGroup.Target[PLAYERSTARGETSIZE];
            RaccoonTeamTG.m_Targets = new CinemachineTargetGroup.Target[RACCONSIZE];
            ProjectileTG.m_Targets = new CinemachineTargetGroup.Target[POOLPROJECTILESIZE];
            tweens = new Tween[POOLPROJECTILESIZE];

            // Player and enemy slots start out of framing until ResetPlayers or ResetRaccoons
            // gives them weight.
            for (int i = 0; i < TomTeamTG.m_Targets.Length; i++)
                TomTeamTG.m_Targets[i].weight = WEIGHT_ZERO;

            for (int i = 0; i < RaccoonTeamTG.m_Targets.Length; i++)
                RaccoonTeamTG.m_Targets[i].weight = WEIGHT_ZERO;
        }

        /// <summary>
        /// True once the state-driven camera has finished blending between its child cameras.
        /// </summary>
        public bool IsRecentered => _cinemachineStateDrivenCamera.IsBlending == false;


        /// <summary>
        /// Invalidating the path cache makes the confiner rebuild its bounds from the new polygon
        /// instead of keeping the previous shape.
        /// </summary>
        public void ResetCameraConfiner(PolygonCollider2D CameraConfiner)
        {
            _cameraConfiner.m_BoundingShape2D = CameraConfiner;
            _cameraConfiner.InvalidatePathCache();
        }

        public void RefreshIntro(Vector3 positionTransformFollow)
        {
            // Uses Tom's minimum size and screen placement for the intro camera.
            SpecCam(ECameraId.IntroPlayers, positionTransformFollow, _battleCamParam.Tom.OSize.x, _battleCamParam.Tom.ScreenX, _battleCamParam.Tom.ScreenY);
        }

        public void RefreshOutro(Vector3 positionTransformFollow)
        {
            // Same intro camera as RefreshIntro but with a fixed placement of 0.35, 0.6 of the
            // screen.
            SpecCam(ECameraId.IntroPlayers, positionTransformFollow, _battleCamParam.Tom.OSize.x, 0.35f, 0.6f);
        }

        /// <summary>
        /// Centres the free-look camera on the enemies' bounds, sized by CalculateOrthoForFreeLook
        /// with its padding added.
        /// </summary>
        public void ResetEnemiesDeathCameraOrtho()
        {
            Bounds terrainBounds = Singleton<TerrainGround>.Instance.TerrainData.GetArchipelagoEnemiesBounds();
            CalculateOrthoForFreeLook(terrainBounds, out float ortho, out float additional);
            SpecCam(ECameraId.FreeLook, terrainBounds.center, ortho + additional, 0.5f, 0.5f);
        }

        /// <summary>
        /// Like ResetEnemiesDeathCameraOrtho, but the bounds are grown to include the mid zone
        /// centre, so both the enemies and the middle zone fit in view.
        /// </summary>
        public void ResetFreeLookCameraOrtho()
        {
            Bounds bounds = Singleton<TerrainGround>.Instance.TerrainData.GetArchipelagoEnemiesBounds();
            Bounds midZoneBounds = Singleton<TerrainGround>.Instance.TerrainData.GetMidZoneBounds();
            bounds.Encapsulate(midZoneBounds.center);
            CalculateOrthoForFreeLook(bounds, out float ortho, out float additional);
            SpecCam(ECameraId.FreeLook, bounds.center, ortho + additional, 0.5f, 0.5f);
        }

        /// <summary>
        /// ortho is the size that fits the bounds: the half-height, or the half-width scaled by the
        /// screen's height-to-width ratio, whichever is larger. additional is padding that falls
        /// from 0.5 to 0.25 as ortho goes from 5 to 10, and stays at those ends outside that range.
        /// Example at 1920x1080 with extents (12, 4): 12 × 0.5625 = 6.75 beats 4, InverseLerp gives
        /// 0.35, additional is 0.4125, so the caller sets 7.1625.
        /// </summary>
        private static void CalculateOrthoForFreeLook(Bounds bounds, out float ortho, out float additional)
        {
            // The float cast avoids integer division, which would make the ratio 0 on a landscape
            // screen.
            ortho = Mathf.Max(bounds.extents.y, Screen.height / (float)Screen.width * bounds.extents.x);
            additional = Mathf.Lerp(.5f, .25f, Mathf.InverseLerp(5f, 10f, ortho));
        }

        /// <summary>
        /// Moves the follow anchor for the id, then optionally overrides lens size and screen
        /// placement, with -1 meaning leave that value alone. The offset is recomputed when either
        /// screen value is given, from OrthoSize as passed.
        /// </summary>
        public void SpecCam(ECameraId camId, Vector3 positionTansformToFollow, float OrthoSize = -1, float screenX = -1, float screenY = -1)
        {
            if (camId == ECameraId.Dancing)
                customTranformFollow2.position = positionTansformToFollow;
            else
                customTranformFollow.position = positionTansformToFollow;

            if (OrthoSize != -1)
                GetCam(camId).m_Lens.OrthographicSize = OrthoSize;

            if (screenX != -1 || screenY != -1)
            {
                GetCam(camId).GetCinemachineComponent<CinemachineFramingTransposer>();
                GetCam(camId).GetComponent<CinemachineCameraOffset>().m_Offset =
                    CalculateOffset(OrthoSize, screenX, screenY);
            }
        }

        /// <summary>
        /// Converts where the followed target should sit on screen (0 to 1 per axis, 0.5 is centre)
        /// into a world offset for CinemachineCameraOffset. An orthographic view is 2 × Ortho high
        /// and 2 × Ortho × aspect wide, so the distance from centre is scaled by those sizes, with
        /// opposite signs on x and y. Example at 1920x1080, Ortho 5, screen (0.35, 0.6): x = 0.15 ×
        /// 2 × 1.778 × 5 ≈ 2.67 and y = 0.1 × 5 × 2 = 1, with z 0.
        /// </summary>
        public Vector3 CalculateOffset(float Ortho, float screenX, float screenY)
        {
            return new Vector3((0.5f - screenX) * 2f * Screen.width / Screen.height * Ortho,
                (screenY - 0.5f) * Ortho * 2, 0);
        }

        /// <summary>
        /// Sets the camera's Follow target, or clears it with the null default.
        /// </summary>
        public void Refresh(ECameraId CameraId, Transform transformToFollow = null)
        {
            GetCam(CameraId).Follow = transformToFollow;
        }

        /// <summary>
        /// Confiner polygon bounds with the half-height grown by the TomProjectile minimum size, so
        /// a half-height of 10 with size 4 gives 14. The confiner must already have a shape
        /// assigned.
        /// </summary>
        public Bounds ProjectileCamBound
        {
            get
            {
                Bounds bounds = _cameraConfiner.m_BoundingShape2D.bounds;
                bounds.extents = bounds.extents + Vector3.up * _battleCamParam.TomProjectile.OSize.x;
                return bounds;
            }
        }

        /// <summary>
        /// Puts each player's head collider into the group slot that matches its list index, at
        /// full weight. The player count must not exceed PLAYERSTARGETSIZE (4), since slots are
        /// indexed directly. Slots past the count keep their previous contents.
        /// </summary>
        public void ResetPlayers()
        {
            for (int i = 0; i < Singleton<PlayerManager>.Instance.GetAll().Count; i++)
            {
                var shakytransform = Singleton<PlayerManager>.Instance.GetAll()[i].HeadCollider.transform;
                TomTeamTG.m_Targets[i].target = shakytransform;
                TomTeamTG.m_Targets[i].weight = WEIGHT_ONE;
                TomTeamTG.m_Targets[i].radius = TARGETDEFAULT_RADIUS;
            }
        }
        /// <summary>
        /// Same as ResetPlayers for enemies, which must number at most RACCONSIZE (15).
        /// </summary>
        public void ResetRaccoons()
        {
            for (int i = 0; i < Singleton<EnemyManager>.Instance.GetAll().Count; i++)
            {
                var shakytransform = Singleton<EnemyManager>.Instance.GetAll()[i].HeadCollider.transform;
                RaccoonTeamTG.m_Targets[i].target = shakytransform;
                RaccoonTeamTG.m_Targets[i].weight = WEIGHT_ONE;
                RaccoonTeamTG.m_Targets[i].radius = TARGETDEFAULT_RADIUS;
            }
        }

        /// <summary>
        /// Zeroes the weight of the slot at the player's list index. This matches the slot
        /// ResetPlayers filled only while the list order is unchanged. The transform stays in the
        /// slot until the next ResetPlayers.
        /// </summary>
        public void UnregisterPlayer(Player player)
        {
            for (int i = 0; i < Singleton<PlayerManager>.Instance.GetAll().Count; i++)
            {
                if (player == Singleton<PlayerManager>.Instance.GetAll()[i])
                {
                    TomTeamTG.m_Targets[i].weight = WEIGHT_ZERO;
                }
            }
        }
        /// <summary>
        /// Same as UnregisterPlayer for the enemy group, matched by index in the enemy list.
        /// </summary>
        public void UnregisterEnemy(Enemy player)
        {
            for (int i = 0; i < Singleton<EnemyManager>.Instance.GetAll().Count; i++)
            {
                if (player == Singleton<EnemyManager>.Instance.GetAll()[i])
                {
                    RaccoonTeamTG.m_Targets[i].weight = WEIGHT_ZERO;
                }
            }
        }

        /// <summary>
        /// Next slot of the projectile ring; it wraps to 0 after POOLPROJECTILESIZE registrations,
        /// so the oldest slot is reused.
        /// </summary>
        int index = 0;
        Tween[] tweens;
        /// <summary>
        /// Puts the projectile in the next ring slot and tweens its weight from its current value
        /// to 1 over RegistrationProjectileSpeed seconds, so the group eases toward it instead of
        /// snapping. Example: the 26th registration wraps to slot 0 and replaces its target.
        /// </summary>
        public void RegisterProjectile(Projectile projectile)
        {
            // Copied so the tween's closures keep writing this slot after index moves on.
            int localIndex = index;
            tweens[localIndex] = DOTween.To(() => ProjectileTG.m_Targets[localIndex].weight, x => ProjectileTG.m_Targets[localIndex].weight = x, WEIGHT_ONE, _battleCamParam.RegistrationProjectileSpeed);

            ProjectileTG.m_Targets[localIndex].target = projectile.transform;
            ProjectileTG.m_Targets[localIndex].radius = PROJECTILEDEFAULT_RADIUS;
            index++;
            if (index >= ProjectileTG.m_Targets.Length) index = 0;
        }

        /// <summary>
        /// Takes every projectile slot out of framing and kills each stored weight tween so none
        /// raises a weight again afterwards.
        /// </summary>
        public void UnregisterAllProjectiles()
        {
            for (int i = 0; i < ProjectileTG.m_Targets.Length; i++)
            {
                ProjectileTG.m_Targets[i].weight = WEIGHT_ZERO;
                if (tweens[i] != null)
                {
                    tweens[i].Kill();
                    tweens[i] = null;
                }
            }
        }

        /// <summary>
        /// Kills the tweens this manager started so none keep writing into destroyed Cinemachine
        /// components.
        /// </summary>
        private void OnDestroy()
        {
            UnregisterAllProjectiles();

            if (shakeTween != null)
            {
                shakeTween.Kill();
                shakeTween = null;
            }
        }

        /// <summary>
        /// Resets the aiming zoom to the maximum or minimum of Tom.OSize, depending on the aiming
        /// parameters' flag.
        /// </summary>
        public void ResetAimingCamera()
        {
            if (Singleton<AimingManager>.Instance.AimingParameters.defaultOrthoSizeIsMax)
            {
                AimingCinimachineCamera.m_Lens.OrthographicSize = maxOrthoAim;
                return;
            }

            AimingCinimachineCamera.m_Lens.OrthographicSize = minOrthoAim;
        }

        /// <summary>
        /// Maps strength onto the aiming range with SmoothStep, which clamps strength to 0–1 and
        /// eases near both ends; min 5, max 9 and strength 0.5 give 7. The lens changes only while
        /// the aiming camera has a Follow target.
        /// </summary>
        public void UpdateAimingCamera(float strength)
        {
            float camOrthoSize = Mathf.SmoothStep(minOrthoAim, maxOrthoAim, strength);

            if (AimingCinimachineCamera.Follow!=null)
                AimingCinimachineCamera.m_Lens.OrthographicSize = camOrthoSize;
        }

        /// <summary>
        /// Logs and returns null for an id that SingletonAwake did not register. Every caller in
        /// this class uses the result directly, so a missing camera then raises a
        /// NullReferenceException after the log.
        /// </summary>
        public CinemachineVirtualCamera GetCam(ECameraId cameraId)
        {
            dicoCamera.TryGetValue(cameraId, out var cam);
            if (cam == null)
            {
                JALNERIA.LogError($"{cameraId} called but not found");
            }

            return cam;
        }

        /// <summary>
        /// Called from FadeCamera.Start so battle code can reach the overlay through
        /// CameraFadeEffect.
        /// </summary>
        public void RegisterFadeCamera(FadeCamera fadeCamera)
        {
            _cameraFadeEffect = fadeCamera;
        }

        /// <summary>
        /// Caches the CameraParallax on the main camera; SingletonAwake calls this first.
        /// </summary>
        public void RegisterCameraParallax()
        {
            _cameras = Camera.main.GetComponent<CameraParallax>();
        }
    }
}
