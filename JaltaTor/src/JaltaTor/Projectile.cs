/*
 * Drives one pooled 2D projectile from launch to its return to the pool. FireProjectile sets the
 * launch physics and registers the shot with the projectile manager, FixedUpdate shapes the
 * flight, and OnCollisionEnter2D or a player tap through Interact picks the outcome: an explosion,
 * a bounce, sticking, rolling along the terrain, or splitting into child projectiles taken from
 * the pool named in Init. Explode deals area damage, plays effects, hides the model and schedules
 * ReturnToPool. An optional ProjectileGhostData records the path and impact points and is handed
 * to a listener once the projectile is disabled. Init must run before FireProjectile on each
 * reuse, because it sets the per-shot data the other methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using JaltaTor.Terrain.Ground;
using UnityEngine;

namespace JaltaTor
{
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Recorded flight of one projectile: one position per physics step, plus the points where
        /// it hit, exploded or was tapped.
        /// </summary>
        public class ProjectileGhostData
        {
            public  List<Vector3>               Positions   { get { return m_positions; } }
            public  List<Vector3>               Impacts     { get { return m_impacts; } }
            /// <summary>
            /// True for the projectile the caller records directly; children spawned by Impulse or
            /// Cluster are recorded with false.
            /// </summary>
            public  bool                        Primary
            {
                get { return m_primary; }
                set { m_primary = value; }
            }

            public  void    Clear()
            {
                m_positions.Clear();
                m_impacts.Clear();
            }

            /// <summary>
            /// Builds new lists from the other instance's lists, so a later Clear or Add on either
            /// instance leaves the other unchanged.
            /// </summary>
            public  void    CopyFrom(ProjectileGhostData other)
            {
                m_positions = new List<Vector3>(other.m_positions);
                m_impacts   = new List<Vector3>(other.m_impacts);
                m_primary   = other.m_primary;
            }

            /// <summary>
            /// Only the position is stored; the time argument is not kept.
            /// </summary>
            public  void    Move(float currentTime, Vector3 position)
            {
                m_positions.Add(position); 
            }

            public  void    Impact(Vector3 position)
            {
                m_impacts.Add(position); 
            }

            /// <summary>
            /// Tap points go into the same list as impacts, so Debug draws both with the same red
            /// cross.
            /// </summary>
            public  void    Interact(Vector3 position)
            {
                m_impacts.Add(position); 
            }

            /// <summary>
            /// Draws the path as white segments between consecutive samples, then a red X two units
            /// wide across each impact point, using the XY plane.
            /// </summary>
            public  void    Debug()
            {
                for (int i = 1; i < m_positions.Count; ++i) UnityEngine.Debug.DrawLine(m_positions[i - 1], m_positions[i], Color.white);
                for (int i = 0; i < m_impacts.Count; ++i)
                {
                    UnityEngine.Debug.DrawLine(m_impacts[i] + new Vector3(-1.0f, -1.0f, 0.0f), m_impacts[i] + new Vector3(1.0f, 1.0f, 0.0f), Color.red);
                    UnityEngine.Debug.DrawLine(m_impacts[i] + new Vector3(-1.0f, 1.0f, 0.0f), m_impacts[i] + new Vector3(1.0f, -1.0f, 0.0f), Color.red);
                }
            }

            private List<Vector3>               m_positions = new List<Vector3>();
            private List<Vector3>               m_impacts = new List<Vector3>();
            private bool                        m_primary;
        }

        /// <summary>
        /// Receives the finished recording from DisableProjectileBehaviour, which makes this call
        /// at most once for each recording it holds.
        /// </summary>
        public interface ProjectileGhostListenner
        {
            void OnProjectileFinished(ProjectileGhostData data); 
        }

        /// <summary>
        /// Visual child that is switched on when the projectile fires and off when it explodes;
        /// trail effects are parented under it.
        /// </summary>
        [SerializeField] private GameObject model;

        protected Rigidbody2D           _rb;
        private Animator                _animator;


        /// <summary>
        /// X scale read in Awake; scale changes apply it uniformly to all three axes.
        /// </summary>
        private float                   _originalScale;
        /// <summary>
        /// Current uniform scale, written to the transform on every physics step so that the
        /// inflate tween's changes show up.
        /// </summary>
        private float                   _scaleMultiplier;

        /// <summary>
        /// Collision radius in local units, used to offset a stuck projectile from the surface and
        /// as the wheel radius when rolling.
        /// </summary>
        protected float                 _colliderRadius;
        private float                   _damage;
        private float                   _splashRadius;
        private float                   _shotPower;
        private float                   _speedMultiplier;
        /// <summary>
        /// Lifetime given to cluster pieces spawned by this projectile; 0 means the pieces get no
        /// timer.
        /// </summary>
        private float                   _autoDestroyTime;
        private TrajectoryData          _trajectoryData;
        private TapAbilityData          _tapAbilityData;
        private ImpactData              _impactData;

        private ProjectileSfx           _projectileSfx;
        private ProjectileVfx           _projectileVfx;
        private ProjectileVfx           _subProjectileVfx;
        private string                  _childPoolName;

        protected LayerMask             _layerMask;

        /// <summary>
        /// Scratch list reused by Explode to sort the colliders inside the blast.
        /// </summary>
        protected List<Collider2D>      _touchedColliderList = new List<Collider2D>();

        private float                   _subProjectileScaleMultiplier;
        private bool                    _inflateSubProjectile;
        private float                   _inflateTime;

        /// <summary>
        /// Bounces counted since the last FireProjectile; compared with the bouncy impact's limit.
        /// </summary>
        private int                     _currentBounceNumber;

        public TapAbilityData           TapAbilityData
        {
            get { return _tapAbilityData; }
            set { _tapAbilityData = value; }
        }

        public Rigidbody2D              Rigidbody           { get { return _rb; } }

        /// <summary>
        /// Destructibles already damaged during this shot, so an object with several colliders in
        /// one blast is hit only once.
        /// </summary>
        private List<IDestructible>     _alreadyHitEntity   = new List<IDestructible>();

        /// <summary>
        /// Launch strength from the last FireProjectile, passed on to cluster pieces so they keep
        /// the same strength.
        /// </summary>
        private float                   _currentInputStrength;

        /// <summary>
        /// Seconds since launch or since the last collision; drives the wave offset.
        /// </summary>
        private float                   _localTime;
        private bool                    _firstFixedUpdate;
        private Vector3                 _previousPosition;
        /// <summary>
        /// Wave offset applied on the previous step; each step moves the projectile only by the
        /// change in offset.
        /// </summary>
        private float                   _previousWaveValue;
        
        
        private Tween                   _tweenWheel;
        private Tween                   _tweenInflate;
        /// <summary>
        /// Running sticky or wheel coroutine, kept so DisableParallelBehaviour can stop it.
        /// </summary>
        private Coroutine               _coroutine;

        /// <summary>
        /// Recording buffer; null unless EnableTrajectoryRecording was called after the last Init.
        /// </summary>
        private ProjectileGhostData     _trajRecordData;
        private ProjectileGhostListenner _trajRecordListenner;

        public float                    SplashRadius
        {
            get { return _splashRadius;  }
            set { _splashRadius = value; }
        }

        /// <summary>
        /// Caches components and the base layer once per instance; pooled reuse does not run this
        /// again.
        /// </summary>
        protected virtual void  Awake()
        {
            _rb                                             = GetComponent<Rigidbody2D>();
            _animator                                       = GetComponentInChildren<Animator>();
            _originalScale                                  = this.transform.localScale.x;
            _baseLayer                                      = gameObject.layer;
            
            Collider2D sphereCollider                       = GetComponentInChildren<Collider2D>();
            // Requires a physics material on the collider, because the projectile's bounce comes
            // from the physics material and not from this script.
            Check.IsTrue(sphereCollider.sharedMaterial != null, "There are no PhysicsMaterial on the projectile " + this.name + "!");
            // A circle collider gives its radius in local units; any other shape falls back to
            // half the world-space bounds width.
            if (sphereCollider is CircleCollider2D) _colliderRadius = (sphereCollider as CircleCollider2D).radius;
            else                                    _colliderRadius = sphereCollider.bounds.extents.x;
        }

        /// <summary>
        /// Sets all per-shot data for a fresh or pooled projectile; it must run before
        /// FireProjectile.
        /// </summary>
        public  virtual void    Init(float damage, 
                                        float splashRadius, 
                                        float shotPower, 
                                        float speedMultiplier,
                                        TrajectoryData   trajectoryData, 
                                        TapAbilityData   tapAbilityData, 
                                        ImpactData       impactData, 
                                        ProjectileSfx    projectileSfx, 
                                        ProjectileVfx    projectileVfx, 
                                        ProjectileVfx    subProjectileVfx,
                                        string          childPoolName, 
                                        LayerMask       layerMask,
                                        float           subProjectileScaleMultiplier,
                                        bool inflateSubProjectile,
                                        float inflateTime)
        {
            _damage                             = damage;
            _splashRadius                       = splashRadius;
            _shotPower                          = shotPower;
            _speedMultiplier                    = speedMultiplier;
            _trajectoryData                     = trajectoryData;
            _tapAbilityData                     = tapAbilityData;
            _impactData                         = impactData;
            _projectileSfx                      = projectileSfx;
            _projectileVfx                      = projectileVfx;
            _subProjectileVfx                   = subProjectileVfx;
            _childPoolName                      = childPoolName;
            _layerMask                          = layerMask;
            _subProjectileScaleMultiplier       = subProjectileScaleMultiplier;
            _inflateSubProjectile               = inflateSubProjectile;
            _inflateTime                        = inflateTime;
            // Only cluster tap data carries a lifetime, and it is later given to the pieces this
            // projectile spawns.
            if (_tapAbilityData is ClusterTapAbilityData clusterTapAbilityData)
            {
                _autoDestroyTime = clusterTapAbilityData.MaxLifeTime;
            }
            else
            {
                _autoDestroyTime = 0.0f;
            }
            // Clears recording from any earlier use of this pooled instance;
            // EnableTrajectoryRecording must be called after Init to record this shot.
            _trajRecordData = null;
            _trajRecordListenner = null;
        }

        /// <summary>
        /// Starts a fresh recording for this shot; the data goes to the listener when the
        /// projectile is disabled.
        /// </summary>
        public void EnableTrajectoryRecording(ProjectileGhostListenner  listener, bool primary)
        {
            _trajRecordListenner    = listener;
            _trajRecordData         = new ProjectileGhostData()
            {
                Primary = primary
            };
        }

        /// <summary>
        /// Resets per-shot state so a reused projectile starts with no hits, no bounces, scale back
        /// to the original, and the wave timer at zero.
        /// </summary>
        protected   void    PrepareFire()
        {
            _alreadyHitEntity.Clear();
            _scaleMultiplier            = _originalScale;
            _currentBounceNumber        = 0;
            _localTime                  = 0.0f;
            _firstFixedUpdate           = true;
            _previousPosition           = this.transform.position;

        }

        /// <summary>
        /// Launches the projectile along the given direction; inputStrength scales the impulse, and
        /// scale multiplies the original size.
        /// </summary>
        public void FireProjectile(Vector2 direction, float inputStrength, float scale = 1.0f, bool cameraFollow = true)
        {
            // Restores the layer, because a disabled projectile is moved to the DeadProjectile
            // layer.
            gameObject.layer = _baseLayer;
            ShowModel();
            // PrepareFire resets the scale to the original, so an inflate tween starts from the
            // original size.
            PrepareFire();
            _currentInputStrength   = inputStrength;
            transform.right         = direction;
            Singleton<SoundManager>.Instance.PlayProjectileWhistle(Singleton<SoundManager>.Instance.GameplaySfx.SFXProjectileFlyingSweetener);
            // With an inflate time the scale grows over that many seconds toward original times
            // scale; FixedUpdate copies the tweened value onto the transform. An earlier inflate
            // tween is killed first so two tweens never write the same field.
            if (_inflateTime > 0f)
            {
                _tweenInflate.Kill(false);
                _tweenInflate = DOTween.To(
                        () => _scaleMultiplier,
                        x  => _scaleMultiplier = x,
                        _originalScale * scale,
                        _inflateTime
                    );
            }
            else
            {
                _scaleMultiplier = _originalScale * scale;
            }
            transform.localScale = new Vector3(_scaleMultiplier, _scaleMultiplier, _scaleMultiplier);
            // Launch speed factor; for example shotPower 10 and speedMultiplier 1.5 give 15.
            float tMutliplier = _shotPower * _speedMultiplier;

            //Vfx
            if (_projectileVfx != null)
            {
                for (int i = 0; i < _projectileVfx.Trail.Count; i++)
                {
                    if (_projectileVfx.Trail[i] == null)
                        continue;

                    // Trails are children of the model so they follow it; HideModel and
                    // ReturnToPool remove them.
                    GameObject _temp    = Singleton<ObjectSpawner>.Instance.Spawn(_projectileVfx.Trail[i], model.transform);
                    _temp.transform.localPosition = new Vector2(0,0);
                    _temp.transform.localRotation = Quaternion.identity;
                    _trailObject.Add(_temp);
                }
            }

            EnablePhysics();
            // Scales gravity so the effective pull is tMutliplier squared over twice shotPower.
            // Because the impulse gives a body of mass 1 a speed of tMutliplier times
            // inputStrength, a straight-up shot peaks at shotPower times inputStrength squared,
            // whatever speedMultiplier is. For example shotPower 10 and speedMultiplier 2 give an
            // effective gravity of 400/20 = 20 and a speed of 20 at strength 1, so the peak is
            // 400/40 = 10.
            _rb.gravityScale            = Mathf.Pow(tMutliplier, 2) / (2.0f * _shotPower) / -Physics2D.gravity.y;
            _rb.AddForce(direction.normalized * tMutliplier * inputStrength, ForceMode2D.Impulse);
            // Rotation is frozen in the physics body; FixedUpdate sets the facing itself.
            _rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            if (_animator != null)
            {
                _animator.SetTrigger("Fire");
            }
            Singleton<ProjectileManager>.Instance.AddProjectile(this, cameraFollow);
        }

        /// <summary>
        /// Runs only while physics is simulated, so stuck, rolling or exploded projectiles are left
        /// alone.
        /// </summary>
        private void    FixedUpdate()
        {
            if (_rb.simulated == false) return;

            transform.localScale    = new Vector3(_scaleMultiplier, _scaleMultiplier, _scaleMultiplier);
            if (_trajectoryData == null)
            {
                // A plain projectile faces its velocity, but only above a speed of 0.1 (squared
                // 0.01), so a near-stopped body does not snap to a random angle.
                if (_rb.velocity.sqrMagnitude > 0.01f) Rotate(_rb.velocity);
            }
            else if (_trajectoryData is WaveTrajectoryData trajectoryData)
            {
                // The offset is a sine of elapsed time, applied perpendicular to the velocity.
                // Only the change since the last step is applied, so the accumulated offset equals
                // the current sine value. On the first step the previous value is set equal to the
                // new one, so the projectile does not jump.
                float nextWaveValue   = Mathf.Sin(_localTime * trajectoryData.Frequency) * trajectoryData.Amplitude;
                if (_firstFixedUpdate) _previousWaveValue = nextWaveValue;
                transform.Translate(Vector2.Perpendicular(_rb.velocity).normalized * (nextWaveValue - _previousWaveValue), Space.World);
                // Faces the actual displacement this step, which includes the sideways wave
                // motion.
                Rotate(transform.position - _previousPosition);
                _previousWaveValue  = nextWaveValue;
            }
            // Time advances after the wave is sampled, so the first step samples time 0.
            _localTime              += Time.fixedDeltaTime;
            _firstFixedUpdate       = false;
            _previousPosition       = transform.position;

            // One sample per physics step while the projectile is simulated.
            _trajRecordData?.Move(_localTime, transform.position);
        }

        private void    Rotate(Vector2 direction)
        {
            transform.rotation = Quaternion.Euler(0,0,Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// Resets the wave state, then picks the outcome from the layer that was hit and the impact
        /// data.
        /// </summary>
        protected virtual void  OnCollisionEnter2D(Collision2D collision)
        {
            if (_rb.simulated == false || collision.enabled == false) return;
            _localTime              = 0.0f;
            _firstFixedUpdate       = true;
            _previousPosition       = this.transform.position;

            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
            ContactPoint2D hit              = collision.GetContact(0);
            DebugExt.DrawMarker(hit.point, 3.0f, Color.green, 5.0f);

            // Layer names are looked up on every collision; a hit on any other layer is neither
            // ground nor water.
            bool isHitGround                = collision.gameObject.layer == LayerMask.NameToLayer("Ground") || collision.gameObject.layer == LayerMask.NameToLayer("Platform");
            bool isHitEntity                = collision.gameObject.layer == LayerMask.NameToLayer("Player") || collision.gameObject.layer == LayerMask.NameToLayer("Enemy");
            bool isHitObject                = collision.gameObject.layer == LayerMask.NameToLayer("PhysicsObject");
            bool isHitWater                 = collision.gameObject.layer == LayerMask.NameToLayer("Water");
            // Explodes at once, centred on the contact, when there is no impact behaviour, when it
            // hits an object or a player or enemy, or when the surface is neither ground, platform
            // nor water. Only ground, platform and water hits reach the impact behaviours.
            if (_impactData == null || isHitObject || isHitEntity || (!isHitGround && !isHitWater))
            {
                Explode(SplashRadius, collision);
                return;
            }
            switch (_impactData)
            {
                case BouncyImpactData   bouncyImpactData:   HandleBouncyImpact(bouncyImpactData, collision); break;
                case StickyImpactData   stickyImpactData:   _coroutine = StartCoroutine(HandleStickyImpact(stickyImpactData, collision)); break;
                case WheelImpactData    wheelImpactData:    _coroutine = StartCoroutine(HandleWheelImpact(wheelImpactData, collision)); break;
            }
        }

        /// <summary>
        /// A hit counts as a bounce, and does not explode, only when the sign of the negated
        /// contact relative velocity's x equals the sign of the body's x velocity. Once the count
        /// reaches BounceNumber, the next hit explodes; with a limit of 2, the third qualifying hit
        /// explodes. The explosion is centred on the projectile, with no collision, so it plays the
        /// in-air effect.
        /// </summary>
        private void HandleBouncyImpact(BouncyImpactData bouncyImpactData, Collision2D collision)
        {
            if (_currentBounceNumber < bouncyImpactData.BounceNumber)
            {
                float currentNormalSign = Mathf.Sign(-collision.GetContact(0).relativeVelocity.x);
                float rigidBodyNormalSign = Mathf.Sign(_rb.velocity.x);
                // Mathf.Sign returns 1 for zero, so both values are always 1 or -1 and this test
                // is an equality check of directions.
                bool isSameSign = Mathf.Approximately(currentNormalSign, rigidBodyNormalSign);
                if (isSameSign)
                {
                    _currentBounceNumber++;
                    Singleton<SoundManager>.Instance.PlaySoundFX(_projectileSfx.getRandomBounceSfx());
                    return;
                }
            }

            Explode(SplashRadius);
        }

        /// <summary>
        /// Freezes the projectile on the surface and clears its tap and impact behaviours, then
        /// explodes after the delay.
        /// </summary>
        private IEnumerator HandleStickyImpact(StickyImpactData stickyImpactData, Collision2D collision = null)
        {
            Singleton<SoundManager>.Instance.PlaySoundFX(_projectileSfx.getRandomProjectileStickSfx());
            DisablePhysics();
            DisableTapAbility();
            DisableImpact();
            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
            // Places the centre one radius plus 0.01 along the contact normal from the contact
            // point, so the projectile rests just outside the surface.
            transform.position = collision.GetContact(0).point + (collision.GetContact(0).normal * (_colliderRadius + 0.01f));
            yield return new WaitForSeconds(stickyImpactData.TimeToActivate);
            Explode(SplashRadius);
            _coroutine = null;
        }

        /// <summary>
        /// Rolls the projectile along the terrain surface for the configured distance, then
        /// explodes.
        /// </summary>
        private IEnumerator HandleWheelImpact(WheelImpactData wheelImpactData, Collision2D collision = null)
        {
            Singleton<SoundManager>.Instance.PlaySoundFX(_projectileSfx.OnProjectileRollStart);
            Singleton<SoundManager>.Instance.PlaySfxLoop(_projectileSfx.OnProjectileRollLoop);

            // Signed roll distance: it rolls toward the side given by the negated relative contact
            // velocity's x, and the sign is also used below for the path side and the spin
            // direction.
            float               direction   = wheelImpactData.Distance * Mathf.Sign(-collision.GetContact(0).relativeVelocity.x);
            // Speed captured before physics is disabled; the roll keeps this speed.
            float               rimSpeed    = _rb.velocity.magnitude;
            float               rimRadius   = _colliderRadius;
            DisablePhysics();
            DisableTapAbility();
            DisableImpact();
            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
            // Terrain path from the current position over the signed distance, then offset outward
            // by the wheel radius so the centre follows the surface.
            Vector2 []          localPath   = Singleton<TerrainGround>.Instance.TerrainData.GetPath(this.transform.position, direction);
            localPath                       = PathExt.ExtrudePath(localPath, rimRadius, 1, direction < 0.0f);
            float               length      = PathExt.CalculateLength(localPath);
            Vector3 []          path        = localPath.ToVector3Array();
            transform.position              = path[0];
            // Duration is length over speed, so the roll keeps the impact speed; for example a
            // path 12 long at speed 4 lasts 3 seconds. The tween runs on the fixed update with
            // linear easing.
            _tweenWheel                     = transform.DOPath(path, length / rimSpeed, PathType.Linear, PathMode.Full3D, 10).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);
            while (_tweenWheel.IsActive())
            {
                // Spin rate is speed over radius in radians per second, turned into degrees and
                // scaled by 0.75, with the sign opposite to the roll direction.
                transform.Rotate(rimSpeed / rimRadius * Mathf.Rad2Deg * Time.deltaTime * Vector3.forward * Mathf.Sign(-direction) * 0.75f);
                if(collision != null)
                    Physics2D.OverlapCircleAll(collision.GetContact(0).point,SplashRadius * 0.25f, _layerMask);
                else
                    Physics2D.OverlapCircleAll(transform.position,SplashRadius * 0.25f, _layerMask);
                // The loop waits one fixed step per pass until the roll tween has finished.
                yield return new WaitForFixedUpdate();
            }
            // The explosion happens only once the path tween is no longer active.
            Explode(SplashRadius);
            _coroutine = null;
            yield break;
        }

        /// <summary>
        /// Triggers the tap ability once, then clears it, so further taps do nothing; tap effects
        /// play at the current position.
        /// </summary>
        public  void    Interact()
        {
            if (_tapAbilityData == null)
            {
                return;
            }
            _trajRecordData?.Interact(transform.position);
            switch (_tapAbilityData)
            {
                // Each piece gets an equal share of the parent's damage times the factor; for
                // example 100 damage, 5 pieces and factor 1.5 give 30 each.
                case ClusterTapAbilityData  clusterData: Cluster(clusterData.PiecesNumber,
                                                                    clusterData.ClusterType,
                                                                    clusterData.SpreadAngleMin,
                                                                    clusterData.SpreadAngleMax,
                                                                    _damage / clusterData.PiecesNumber * clusterData.DamageFactor, 
                                                                    clusterData.PieceSplashRadius, 
                                                                    clusterData.ShotPower, _speedMultiplier, _currentInputStrength,
                                                                    clusterData.CameraFollow); 
                    break;
                // The explode tap scales both the stored damage and the blast radius before
                // exploding.
                case ExplodeTapAbilityData  explodeData: _damage *= explodeData.DamageFactor; Explode(SplashRadius * explodeData.SplashRadiusFactor); break;
                case ImpulseTapAbilityData  impulseData: Impulse(impulseData.DamageFactor, impulseData.ImpulseForce, impulseData.ImpulseDirection, impulseData.CameraFollow); break;
            }
            DisableTapAbility();

            if (_projectileVfx != null)
            {
                for (int i = 0; i < _projectileVfx.Tap.Count; i++)
                {
                    if (_projectileVfx.Tap[i] == null)
                        continue;

                    // Each tap effect is a separate object that destroys itself after its longest
                    // particle system duration.
                    GameObject particuleSpawnedTap = GameObject.Instantiate(_projectileVfx.Tap[i]);
                    particuleSpawnedTap.transform.position = transform.position;
                    ParticleSystem[] particuleSystemTapList = particuleSpawnedTap.GetComponentsInChildren<ParticleSystem>();
                    float maxlengthTap = 0f;
                    foreach (ParticleSystem particuleSystemTap in particuleSystemTapList)
                    {
                        particuleSystemTap.Play();
                        maxlengthTap = Mathf.Max(maxlengthTap , particuleSystemTap.main.duration);
                    }
                    GameObject.Destroy(particuleSpawnedTap, maxlengthTap);
                }
            }
        }

        /// <summary>
        /// Replaces this projectile with one child from the child pool, launched with impulseForce
        /// as its strength, then returns this one to the pool.
        /// </summary>
        private void    Impulse(float damageFactor, float impulseForce, ImpulseTapAbilityData.EImpulseDirection impulseDirection, bool cameraFollow = true)
        {
            Vector2 impulseDir = Vector2.zero;
            switch (impulseDirection)
            {
                case ImpulseTapAbilityData.EImpulseDirection.Current:
                    // Keeps the current flight direction; FireProjectile normalises it, so only
                    // the direction matters.
                    impulseDir = _rb.velocity;
                    Singleton<SoundManager>.Instance.PlaySfxLimited(_projectileSfx.getRandomOnClickFall());
                    break;

                case ImpulseTapAbilityData.EImpulseDirection.FallDown:
                    impulseDir = -Vector2.up;
                    Singleton<SoundManager>.Instance.PlaySfxLimited(_projectileSfx.getRandomOnClickSpeedup());
                    break;

                default: Check.Crash("Behaviour undefined for impulse direction " + impulseDirection); break;
            }

            // The child keeps this projectile's trajectory data but gets no tap ability and no
            // impact behaviour, so it explodes on its first hit.
            Projectile      projectile  = Singleton<PoolManager>.Instance.GetPoolByName(_childPoolName).GetItem(true).GetComponent<Projectile>();
            projectile.transform.position = transform.position;
            projectile.Init(_damage * damageFactor, SplashRadius, _shotPower, _speedMultiplier, _trajectoryData, null, null,  _projectileSfx, _subProjectileVfx, null, _childPoolName, _layerMask, 0.0f, false, 
                _inflateSubProjectile ? _inflateTime : 0);
            projectile.FireProjectile(impulseDir, impulseForce, scale: _subProjectileScaleMultiplier, cameraFollow);
            // The child is recorded as non-primary and reports to the same listener with its own
            // recording.
            if (_trajRecordListenner != null)
                projectile.EnableTrajectoryRecording(_trajRecordListenner, false);
            // Physics is stopped before returning to the pool, so this instance takes no more
            // physics steps.
            DisablePhysics();
            ReturnToPool();
        }

        /// <summary>
        /// Replaces this projectile with piecesNumber child projectiles from the child pool, each
        /// launched at its own angle, then returns this one to the pool.
        /// </summary>
        private void    Cluster(int piecesNumber, 
                                EClusterType clusterType, 
                                float spreadAngleMin, 
                                float spreadAngleMax, 
                                float piecesDamage, 
                                float piecesRadius, 
                                float shotPower, 
                                float speedMultiplier, 
                                float inputStrength,
                                bool cameraFollow = true)
        {
            Singleton<SoundManager>.Instance.PlaySfxLimited(_projectileSfx.getRandomOnClickCluster());
            for (int i = 0; i < piecesNumber; ++i)
            {
                float       angle       = 0.0f;
                Vector2     velocity    = Vector2.zero;
                // Angle spread and centre offset are the same for every piece; they are computed
                // inside the loop.
                float angleRange      = MathExt.Distance(spreadAngleMin, spreadAngleMax);
                float offsetAngle     = spreadAngleMax - angleRange / 2.0f;
                switch (clusterType)
                {
                    // Pieces are spaced evenly across the range, centred on offsetAngle. With a
                    // range of 60 and a max of 30 the offset is 0, and three pieces get -30, 0 and
                    // 30 degrees, rotating the current velocity.
                    case EClusterType.SpreadInDirection:    angle = ((float)i / (piecesNumber - 1) * angleRange) - angleRange / 2.0f + offsetAngle; 
                        velocity    = Quaternion.Euler(0.0f, 0.0f, angle) * _rb.velocity; break;

                    // Same spacing as above, but rotating world up, so the spread does not depend
                    // on the flight direction.
                    case EClusterType.SpreadWorldTop:       angle = ((float)i / (piecesNumber - 1) * angleRange) - angleRange / 2.0f + offsetAngle; 
                        velocity    = Quaternion.Euler(0.0f, 0.0f, angle) * Vector2.up; break;

                    // Pieces are spaced evenly around the full circle from the current velocity;
                    // four pieces get 90, 180, 270 and 360 degrees.
                    case EClusterType.Radial:               angle = (i + 1) * (360.0f / piecesNumber);
                        velocity    = Quaternion.Euler(0.0f, 0.0f, angle) * _rb.velocity; break;

                    default: Check.Crash("Behaviour undefined for cluster " + clusterType); break;
                }
                Debug.DrawRay(this.transform.position, velocity * 5.0f, Color.yellow, 10.0f);
                Projectile projectile = Singleton<PoolManager>.Instance.GetPoolByName(_childPoolName).GetItem(true).GetComponent<Projectile>();
                projectile.transform.position = transform.position;
                // Pieces get no tap ability, no impact behaviour and no inflation, so each
                // explodes on its first hit.
                projectile.Init(piecesDamage, piecesRadius, shotPower, speedMultiplier, _trajectoryData, null, null, _projectileSfx, _subProjectileVfx, null, _childPoolName, _layerMask, 0.0f, false, 0f);
                projectile.FireProjectile(velocity, inputStrength, scale: _subProjectileScaleMultiplier, cameraFollow);
                //autodestroy
                if (_autoDestroyTime > 0)
                {
                    projectile.AutoDestroy(_autoDestroyTime);
                }
                if (_trajRecordListenner != null)
                    projectile.EnableTrajectoryRecording(_trajRecordListenner, false);
            }
            DisablePhysics();
            ReturnToPool();
        }

        /// <summary>
        /// Damages everything in the radius, plays the impact effects, hides the projectile and
        /// schedules its return to the pool after the effects' delay.
        /// </summary>
        protected virtual void    Explode(float radius, Collision2D collision = null)
        {
            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
            _trajRecordData?.Impact(transform.position);
            // With no radius only the hit collider, if there is one, is damaged.
            if (radius <= 0.0f)
            {
                // With no collision, such as a tap explosion at zero radius, nothing is damaged.
                if (collision != null)
                    DoDamage(collision.collider, radius);
                // VisualImpact runs immediately and returns the delay before the return to the
                // pool.
                StartCoroutine(ReturnToPool(VisualImpact(0.0f, collision)));
            }
            else
            {
                _touchedColliderList.Clear();
                Vector2 center;
                // A collision centres the blast on the first contact point; otherwise it is
                // centred on the projectile.
                if (collision != null)
                    center = collision.GetContact(0).point;
                else
                    center = transform.position;

                Collider2D [] colliders = Physics2D.OverlapCircleAll(center, radius, _layerMask);
                DebugExt.DrawCircle2D(center, radius, Color.green, 5.0f);
                for (int i = 0; i < colliders.Length; ++i)
                {
                    _touchedColliderList.Add(colliders[i]);
                }

                // Damage is applied nearest first, measured from the projectile to each collider's
                // transform, not from the blast centre.
                _touchedColliderList.Sort(delegate(Collider2D x, Collider2D y)
                {
                    float distanceX = Vector2.Distance(transform.position, x.transform.position);
                    float distanceY = Vector2.Distance(transform.position, y.transform.position);
                    return distanceX < distanceY ? -1 : 1;
                });

                foreach (Collider2D collider in _touchedColliderList)
                {
                    DoDamage(collider, radius);
                }

                StartCoroutine(ReturnToPool(VisualImpact(radius, collision)));
            }
            // These calls clear the behaviours, stop any roll or sticky coroutine and the loop
            // sound, stop physics and hide the model; the pending return coroutine is not stored
            // in the coroutine field, so it keeps running.
            DisableTapAbility();
            DisableImpact();
            DisableParallelBehaviour();
            DisablePhysics();
            HideModel();
        }

        /// <summary>
        /// Spawns each ground effect at the contact point, aligned with the surface normal, and
        /// returns half the longest particle duration as the delay before pooling. It reads the
        /// collision's contact, so it is only called with a collision.
        /// </summary>
        private float PlayExplosionGroundVfx(ProjectileVfx vfxExplosion, float radius, Collision2D collision = null)
        {
            float   maxLengthBoum = 0f;
            if (vfxExplosion != null)
            {
                for (int i = 0; i < vfxExplosion.Ground.Count; i++)
                {
                    if (vfxExplosion.Ground[i] == null)
                        continue;

                    particuleSpawned = Singleton<ObjectSpawner>.Instance.Spawn(vfxExplosion.Ground[i], null);

                    particuleSpawned.name = gameObject.name + "_GROUND_" + particuleSpawned.name;
                    Vector2 normalHit = collision.GetContact(0).normal;
                    // The normal's angle minus 90 degrees aligns the effect's up axis with the
                    // normal; flat ground with normal (0,1) gives 90 - 90 = 0.
                    particuleSpawned.transform.Rotate(
                        Vector3.forward,
                        Mathf.Atan2(normalHit.y, normalHit.x) * Mathf.Rad2Deg - 90,
                        Space.World);

                    // Effect size follows the blast diameter; a radius of 3 scales the prefab by
                    // 6.
                    particuleSpawned.transform.localScale   = vfxExplosion.Ground[i].transform.localScale * radius * 2f;
                    // Mirrors the effect on X when the projectile's facing points against the
                    // swapped normal (n.y, n.x); on flat ground this is (1,0), so a projectile
                    // moving left gets a flipped effect.
                    particuleSpawned.transform.SetLocalScaleX(particuleSpawned.transform.localScale.x * (Vector3.Dot(this.transform.right, new Vector2(collision.GetContact(0).normal.y, collision.GetContact(0).normal.x)) >= 0.0f ? 1 : -1));
                    particuleSpawned.transform.position     = collision.GetContact(0).point;

                    particuleSystemChild            = particuleSpawned.GetComponentInChildren<ParticleSystem>();
                    particuleSystemChild.Play();
                    // Each effect object destroys itself after its first particle system's
                    // duration.
                    GameObject.Destroy(particuleSpawned, particuleSystemChild.main.duration);
                    maxLengthBoum = Mathf.Max(maxLengthBoum, particuleSystemChild.main.duration / 2f);
                }
            }
            return maxLengthBoum;
        }

        /// <summary>
        /// Same as the ground effects but unrotated, placed at the contact or at the projectile's
        /// position with z set to 0; it also returns half the longest duration.
        /// </summary>
        private  float PlayExplosionInAirVfx(ProjectileVfx vfxExplosion, float radius, Collision2D collision = null)
        {
            float   maxLengthBoum = 0f;
            if (vfxExplosion != null)
            {
                for (int i = 0; i < vfxExplosion.Air.Count; i++)
                {
                    if (vfxExplosion.Air[i] == null)
                        continue;

                    Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();

                    particuleSpawned = Singleton<ObjectSpawner>.Instance.Spawn(vfxExplosion.Air[i], null);

                    particuleSpawned.name = gameObject.name + "_INTHEAIR_" + particuleSpawned.name;

                    particuleSpawned.transform.localScale   = vfxExplosion.Air[i].transform.localScale * radius * 2f;
                    if (collision != null)
                    {
                        particuleSpawned.transform.position = collision.GetContact(0).point;
                    }
                    else
                    {
                        particuleSpawned.transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
                    }

                    particuleSystemChild = particuleSpawned.GetComponentInChildren<ParticleSystem>();
                    particuleSystemChild.Play();
                    GameObject.Destroy(particuleSpawned, particuleSystemChild.main.duration);
                    maxLengthBoum = Mathf.Max(maxLengthBoum, particuleSystemChild.main.duration / 2f);
                }
            }
            return maxLengthBoum;
        }

        /// <summary>
        /// Plays the splash sound when both sound and visual data exist, then the ground effects
        /// for ground or platform hits and the in-air effects otherwise, including when there is no
        /// collision. Returns the delay before pooling.
        /// </summary>
        protected float  VisualImpact(float radius, Collision2D collision = null)
        {
            float   maxLength = 0f;

            if (_projectileSfx && _projectileVfx)
            {
                Singleton<SoundManager>.Instance.PlaySfxLimited(_projectileSfx.getRandomSplashSfx());
            }
            
            if (collision?.gameObject.layer == LayerMask.NameToLayer("Ground") ||
                collision?.gameObject.layer == LayerMask.NameToLayer("Platform"))
            {
                if(_projectileVfx)
                    maxLength += PlayExplosionGroundVfx(_projectileVfx, radius, collision);
            }
            else if (_projectileVfx)
            {
                maxLength += PlayExplosionInAirVfx(_projectileVfx, radius, collision);
            }
            return maxLength;
        }

        /// <summary>
        /// Finds a destructible on the collider or its parents and hits it at most once per shot,
        /// passing the projectile position as the hit origin; an impact point is recorded even when
        /// nothing is damaged.
        /// </summary>
        protected void DoDamage(Collider2D coll, float radius)
        {
            IDestructible destructible = coll.gameObject.GetComponentInParent<IDestructible>();
            _trajRecordData?.Impact(transform.position);
            if (destructible != null && _alreadyHitEntity.Contains(destructible) == false)
            {
                destructible.Hit(coll, _damage, this.transform.position, radius);
                _alreadyHitEntity.Add(destructible);
            }
        }

        protected    virtual void   ShowModel()
        {
            model.SetActive(true);
        }
        /// <summary>
        /// Removes trails, makes sure the recording has at least one impact, hides the model and
        /// stops the queued sound.
        /// </summary>
        private void    HideModel()
        {
            for (int i = 0; i < _trailObject.Count; i++)
            {
                Singleton<ObjectSpawner>.Instance.Destroy(_trailObject[i]);
            }
            _trailObject.Clear();

            if (_trajRecordData != null && _trajRecordData.Impacts.Count == 0) _trajRecordData.Impact(this.transform.position);
            model.SetActive(false);
            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
        }

        /// <summary>
        /// Turns simulation on and wakes the body so the launch impulse takes effect at once.
        /// </summary>
        private void    EnablePhysics()
        {
            _rb.simulated = true;
            _rb.WakeUp();
        }

        /// <summary>
        /// With simulation off, FixedUpdate and OnCollisionEnter2D return early.
        /// </summary>
        private void    DisablePhysics()
        {
            _rb.simulated = false;
            _rb.Sleep();
        }

        /// <summary>
        /// With the tap ability null, Interact returns without doing anything.
        /// </summary>
        private void    DisableTapAbility()
        {
            _tapAbilityData = null;
        }

        private void    DisableImpact()
        {
            _impactData = null;
        }

        /// <summary>
        /// Stops the roll tween, the roll loop sound and any sticky or wheel coroutine.
        /// </summary>
        private void    DisableParallelBehaviour()
        {
            _tweenWheel.Kill();
            Singleton<SoundManager>.Instance.StopSfxLoop();

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        /// <summary>
        /// Returns this projectile to the pool after the given number of seconds, whatever it is
        /// doing then.
        /// </summary>
        private void    AutoDestroy(float time)
        {
            StartCoroutine(AutoDestroyCoroutine(time));
        }

        private IEnumerator AutoDestroyCoroutine(float time)
        {
            yield return new WaitForSeconds(time);
            ReturnToPool();
        }

        /// <summary>
        /// Waits the effects' delay returned by VisualImpact, then returns to the pool.
        /// </summary>
        private IEnumerator ReturnToPool(float duration)
        {
            yield return new WaitForSeconds(duration);
            ReturnToPool();
        }

        /// <summary>
        /// Guards DisableProjectileBehaviour so it runs once between two returns to the pool.
        /// </summary>
        private bool _projectileAlreadyDisabled = false;
        private int _baseLayer;

        /// <summary>
        /// Entering a trigger on the DisableProjectile layer ends tracking and recording but leaves
        /// the projectile flying on the DeadProjectile layer.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("DisableProjectile"))
            {
                DisableProjectileBehaviour();
            }
        }

        /// <summary>
        /// Hands the recording to its listener, stops camera and manager tracking, and moves the
        /// object to the DeadProjectile layer; it runs at most once until ReturnToPool resets the
        /// flag.
        /// </summary>
        private void DisableProjectileBehaviour()
        {
            if(_projectileAlreadyDisabled)
                return;
            if (_trajRecordData != null && _trajRecordListenner != null)
            {
                _trajRecordListenner.OnProjectileFinished(_trajRecordData);
                _trajRecordData         = null;
                _trajRecordListenner    = null;
            }

            Singleton<ProjectileManager>.Instance.RemoveProjectile(this);
            //-- stop levitation sound
            Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
            gameObject.layer = LayerMask.NameToLayer("DeadProjectile");
            _projectileAlreadyDisabled = true;
        }

        /// <summary>
        /// Final cleanup for every outcome: runs the disable step if it has not run, removes
        /// trails, gives the object back to its pool, and restores the layer and the flag for the
        /// next use.
        /// </summary>
        public  void    ReturnToPool()
        {
            DisableProjectileBehaviour();
            for (int i = 0; i < _trailObject.Count; i++)
            {
                Singleton<ObjectSpawner>.Instance.Destroy(_trailObject[i]);
            }
            _trailObject.Clear();
            PoolChild pool = GetComponent<PoolChild>();
            // A projectile must carry a PoolChild, because it is only ever given back through one.
            Check.IsTrue(pool != null, "Projectile ask to return to pool without a pool child");
            pool.ReturnToPool();
            gameObject.layer = _baseLayer;
            Singleton<ProjectileManager>.Instance.RemoveProjectile(this);
            // Reset last, so the next firing of this pooled instance can be disabled again.
            _projectileAlreadyDisabled = false;
        }
        /// <summary>
        /// Scratch references shared by the two explosion effect methods; each spawned effect
        /// overwrites them.
        /// </summary>
        private GameObject                  particuleSpawned;
        private ParticleSystem              particuleSystemChild;
                                    
        private const float                 EXPLOSIONWAVESPEED          = 0.5f;
        /// <summary>
        /// Trail effect objects spawned for the current shot; removed in HideModel and
        /// ReturnToPool.
        /// </summary>
        private List<GameObject>            _trailObject = new List<GameObject>();
    }
}
