/*
 * Drives a playable character, player or enemy: it fires pooled projectiles, takes hits and
 * knockback, tracks death and runs a sink-and-swim sequence that takes the character off the
 * field. Awake subscribes the death check to the health events. Init must run before any firing,
 * because it stores CharacterData, builds the projectile pools keyed by CharacterId and spawns the
 * weapon VFX. Fire reads those pools, and each hit or forced death adds to damage totals held on
 * the shared ProjectileManager. ResetPlayableInstance restores health, the subscription and the
 * physics so the same instance can play again.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static JaltaTor.Projectile;

namespace JaltaTor
{
    public class PlayableInstance : CharacterInstance, IDestructible
    {
        #region Properties: delegate

        /// <summary>
        /// Invoked at the end of FireProjectile, so it fires once per projectile and not once per
        /// Fire call.
        /// </summary>
        public System.Action OnWeaponUsed;
        /// <summary>
        /// Invoked from CheckForDeathEvent after OnDeath and the dead counter, once HP is at or
        /// below zero.
        /// </summary>
        public System.Action DisableThumnail;

        /// <summary>
        /// Receives this instance. It is invoked before the lifebar is hidden and before the dead
        /// counter is incremented.
        /// </summary>
        public System.Action<PlayableInstance> OnDeath;

        /// <summary>
        /// Fetched in Awake. Init, ResetPlayableInstance, AddKnockBack and the swim sequence call
        /// it without a null check; only Update checks it.
        /// </summary>
        public CharacterPhysiqueBehaviour physicBehaviour;

        #endregion

        #region Properties: Data

        /// <summary>
        /// Data of the character, use it carefully as this is the data holders, modifying it will change the data holder (and might break everything)
        /// </summary>
        public DataPlayableCharacter CharacterData { get; set; }
        /// <summary>
        /// Holds the DOTween sequence built by SwimAndKillMylself.
        /// </summary>
        protected Sequence _sequence;
        /// <summary>
        /// Set true when the swim sequence starts, so later calls return early. Only
        /// ResetPlayableInstance clears it.
        /// </summary>
        public bool HandleBySequence = false;
        public EWeaponTypeUsed weaponTypeUsed;
        /// <summary>
        /// Pool name handed to every projectile for its child projectiles. InitPool sets it to
        /// "ChildProjectile"+id when both prefab lists are non-empty; otherwise it is
        /// "Projectile"+id, the same pool the fired projectiles come from.
        /// </summary>
        private string subPoolName;
        private List<Vector3> path;

        /// <summary>
        /// Tween durations divide a distance by this value, so it acts as units per second.
        /// </summary>
        public float RunSpeed => CharacterData.CharacterSequenceData.RunSpeed;

        #region Properties: TAP
        public Health Health => _health;

        /// <summary>
        /// Requires both positive HP and an active GameObject. A dead but active instance, or a
        /// live but inactive one, reads false.
        /// </summary>
        public bool IsAliveAndActive => _health.CurrentHp > 0 && IsActive;

        /// <summary>
        /// Maps onto the GameObject's own active flag (activeSelf), so an inactive parent is not
        /// reflected in the getter.
        /// </summary>
        public bool IsActive
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        /// <summary>
        /// Counts zero and negative HP as dead, whatever IsActive says.
        /// </summary>
        public bool IsDead => _health.CurrentHp <= 0;

        #endregion

        #region Properties: GameObject
        /// <summary>
        /// Represent the "Head" of the character, where is the vision cone
        /// </summary>
        public Transform HeadLocator;
        /// <summary>
        /// Parent of both weapon VFX. SetProjectileOrigin copies its position into
        /// ProjectileOrigin.
        /// </summary>
        public Transform tempProjectileOrigin;

        /// <summary>
        /// Parent of the world-space lifebar created in Init, so the bar follows the head.
        /// </summary>
        public Transform HeadCollider;
        public Transform BodyCollider;
        public Transform ControllerOrigin;

        /// <summary>
        /// Each fired projectile is placed at this transform's position.
        /// </summary>
        public Transform ProjectileOrigin;

        /// <summary>
        /// Only assigned when Init receives a lifebar prefab, hence the null checks before use.
        /// </summary>
        protected UIWSLifebar ui_lifebars;

        protected GameObject _chargingVfx;
        protected GameObject _shootVfx;

        /// <summary>
        /// Created by the field initializer so Awake can subscribe to it before Init runs.
        /// </summary>
        protected Health _health = new Health();

        #endregion
        #endregion

        #region Monobehaviour

        /// <summary>
        /// base.Awake runs first. The death check is subscribed here once; after a death it stays
        /// unsubscribed until ResetPlayableInstance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            physicBehaviour = GetComponent<CharacterPhysiqueBehaviour>();
            _health.OnHealthChanged += CheckForDeathEvent;
        }

        #endregion

        #region Init
        /// <summary>
        /// Checks if the playable instance has died, and is therefore no longer able to be played.
        /// </summary>
        /// <param name="h">The health</param>
        /// <param name="i">The amount change</param>
        public virtual void CheckForDeathEvent(Health h, int i)
        {
            if (_health.CurrentHp <= 0)
            {
                // Unsubscribing makes OnDeath, the dead counter and the thumbnail callback fire
                // once; ResetPlayableInstance and the revive subscribe again.
                _health.OnHealthChanged -= CheckForDeathEvent;
                OnDeath?.Invoke(this);
                if (ui_lifebars)
                {
                    ui_lifebars.Hide();
                }
                // Incremented for any PlayableInstance that dies, player or enemy alike.
                Singleton<ProjectileManager>.Instance.numberOfRaccoonDead += 1;
                DisableThumnail?.Invoke();
            }
        }
        /// <summary>
        /// Perform the necessary actions to initialize the current object, initialize all the variables necessary
        /// </summary>
        /// <param name="_characterData">data of the character</param>
        /// <param name="worldSpaceLifeBar">the life bar, that either the enemies or player</param>
        public virtual void Init(DataPlayableCharacter _characterData, GameObject worldSpaceLifeBar = null)
        {
            CharacterData = _characterData;

            physicBehaviour.Init(this, CharacterData.Mass);

            InitPool();

            if (worldSpaceLifeBar != null)
            {
                // The prefab needs a Canvas on its root and a UIWSLifebar somewhere in its
                // children, or these lines throw.
                var worldInfo = Instantiate(worldSpaceLifeBar, HeadCollider.transform);
                worldInfo.GetComponent<Canvas>().worldCamera = Camera.main;
                ui_lifebars = worldInfo.GetComponentInChildren<UIWSLifebar>();
                ui_lifebars.Init(Health);
                ui_lifebars.Show();
            }

            CharacterState.IsFalling = false;

            GameObject ChargingObject = null;
            if (CharacterData.WeaponVfx != null)
            {
                ChargingObject = CharacterData.WeaponVfx.ChargingVfx;
            }

            // The charging VFX is only created when its prefab has a ParticleSystem somewhere in
            // its hierarchy. It copies the model's scale as it is at Init time.
            if (ChargingObject != null && ChargingObject.GetComponentInChildren<ParticleSystem>())
            {
                _chargingVfx = Singleton<ObjectSpawner>.Instance.Spawn(ChargingObject, tempProjectileOrigin);
                _chargingVfx.transform.localScale = Model.transform.localScale;

                // Starts hidden; StartAiming and StopAiming toggle it.
                _chargingVfx.SetActive(false);
            }


            GameObject shootObject = null;
            if (CharacterData.WeaponVfx != null)
            {
                shootObject = CharacterData.WeaponVfx.ShootVfx;
            }

            if (shootObject != null && shootObject.GetComponentInChildren<ParticleSystem>())
            {
                // Unlike the charging VFX, this one is instantiated directly under
                // tempProjectileOrigin. It stays hidden until FireProjectile plays it.
                _shootVfx = Instantiate(shootObject, tempProjectileOrigin.transform);
                _shootVfx.transform.localScale = Model.transform.localScale;

                _shootVfx.SetActive(false);
            }
        }
        /// <summary>
        /// Unsubscribing before subscribing leaves exactly one subscription whether or not a death
        /// already removed it. HP returns to MaxHp and the physics and state machine are reset.
        /// </summary>
        public virtual void ResetPlayableInstance()
        {
            IsActive = true;
            HandleBySequence = false;
            _health.CurrentHp = _health.MaxHp;
            _health.OnHealthChanged -= CheckForDeathEvent;
            _health.OnHealthChanged += CheckForDeathEvent;
            physicBehaviour.RestPhysique();
            mCharacterState.ResetCharacterState();
        }
        /// <summary>
        /// Create a sub pool for the current object
        /// </summary>
        private void InitPool()
        {
            var projectileCount = CharacterData.DataWeapon.ProjectileNumber;
            PoolLeader temp;
            if (CharacterData.transformedProjectilePrefab.Count > 0 && CharacterData.projectilePrefab.Count > 0)
            {
                temp = new PoolLeader("Projectile" + CharacterData.CharacterId, CharacterData.projectilePrefab, projectileCount);
                Singleton<PoolManager>.Instance.AddPool(temp);

                if (CharacterData.DataTapAbility is ClusterTapAbilityData)
                {
                    // In this branch the cluster and sticky sizing only affects the child pool;
                    // the parent pool was already created with ProjectileNumber items.
                    projectileCount = Mathf.Max(projectileCount, (CharacterData.DataTapAbility as ClusterTapAbilityData).PiecesNumber * CharacterData.DataWeapon.ProjectileNumber);
                }

                if (CharacterData.DataImpact is StickyImpactData)
                {
                    projectileCount = Mathf.Max(projectileCount, (CharacterData.DataImpact as StickyImpactData).ProjectileNumber * CharacterData.DataWeapon.ProjectileNumber);
                }

                subPoolName = "ChildProjectile" + CharacterData.CharacterId;

                temp = new PoolLeader(subPoolName, CharacterData.transformedProjectilePrefab, projectileCount);
                Singleton<PoolManager>.Instance.AddPool(temp);
                return;
            }

            if (CharacterData.DataTapAbility is ClusterTapAbilityData)
            {
                projectileCount = Mathf.Max(projectileCount, (CharacterData.DataTapAbility as ClusterTapAbilityData).PiecesNumber * CharacterData.DataWeapon.ProjectileNumber);
            }

            if (CharacterData.DataImpact is StickyImpactData)
            {
                projectileCount = Mathf.Max(projectileCount, (CharacterData.DataImpact as StickyImpactData).ProjectileNumber * CharacterData.DataWeapon.ProjectileNumber);
            }

            subPoolName = "Projectile" + CharacterData.CharacterId;
            temp = new PoolLeader(subPoolName, CharacterData.projectilePrefab, projectileCount);
            Singleton<PoolManager>.Instance.AddPool(temp);
        }
        #endregion

        #region Actions
        public void SetProjectileOrigin()
        {
            ProjectileOrigin.position = tempProjectileOrigin.position;
        }

        /// <summary>
        /// Returns immediately; projectiles are emitted over time by the coroutine.
        /// </summary>
        public void Fire(float inputStrength, float shootAngle)
        {
            StartCoroutine(FireCoroutine(inputStrength, shootAngle));
        }


        public void StopAiming()
        {
            if (_chargingVfx)
            {
                _chargingVfx.SetActive(false);
            }

        }

        public void StartAiming()
        {
            if (_chargingVfx)
            {
                _chargingVfx.SetActive(true);
            }

        }

        /// <summary>
        /// Projectile i goes at shootAngle + i × ShootAngleShift degrees, turned into a unit vector
        /// (cos, sin). Example: angle 30, shift 10, three projectiles gives 30°, 40° and 50°. The
        /// wait follows every shot including the last, so the coroutine lasts ProjectileNumber ×
        /// ProjectileRate seconds.
        /// </summary>
        IEnumerator FireCoroutine(float inputStrength, float shootAngle)
        {
            var normalizedDirection = Vector2.zero;
            for (var i = 0; i < CharacterData.DataWeapon.ProjectileNumber; i++)
            {
                normalizedDirection = new Vector2(Mathf.Cos((shootAngle + i * CharacterData.DataWeapon.ShootAngleShift) * Mathf.Deg2Rad), Mathf.Sin((shootAngle + i * CharacterData.DataWeapon.ShootAngleShift) * Mathf.Deg2Rad));

                FireProjectile(inputStrength, normalizedDirection);

                yield return new WaitForSeconds(CharacterData.DataWeapon.ProjectileRate);
            }
        }

        void FireProjectile(float inputStrength, Vector2 direction)
        {
            if (CharacterData == null)
            {
                JALNERIA.Log("CharacterData null");
                return;
            }

            // Always draws from the "Projectile"+id pool, even when child projectiles use a
            // separate pool.
            var projectile = Singleton<PoolManager>.Instance.GetPoolByName("Projectile" + CharacterData.CharacterId, 0).GetItem(true, 0).GetComponent<Projectile>();

            // When no Projectile component is found, nothing else runs: no sound, no VFX and no
            // OnWeaponUsed.
            if(projectile == null)
            {
                JALNERIA.Log("projectile null");
                return;
            }

            projectile.transform.position = ProjectileOrigin.position;

            bool isPlayer = (this is Player);

            LayerMask mask;
            // Player shots collide with the Enemy, Coin, PhysicsBomb and PhysicsObject layers.
            // Shots from any other subclass collide with the Player layer only.
            if (isPlayer)
            {
                mask = LayerMask.GetMask("Enemy") | LayerMask.GetMask("Coin") | LayerMask.GetMask("PhysicsBomb") | LayerMask.GetMask("PhysicsObject");
            }
            else
            {
                mask = LayerMask.GetMask("Player");
            }

            // Stays 1 for a subclass that is neither Enemy nor Player. Example: Damage 20 with a
            // player multiplier of 1.5 initialises the projectile with 30.
            float damageMultiplier = 1f;
            if (this is Enemy)
            {
                damageMultiplier = Singleton<ProgressionSystem>.Instance.GetEnnemiesDamageMultiplier();
            }
            else if (this is Player)
            {
                damageMultiplier = Singleton<ProgressionSystem>.Instance.GetPlayerDamageMultiplier();
            }

            projectile.Init(CharacterData.DataWeapon.Damage * damageMultiplier, CharacterData.DataWeapon.SplashRadius, CharacterData.DataWeapon.ShotPower, CharacterData.DataWeapon.ProjectileSpeedMultiplier, CharacterData.DataTrajectory, CharacterData.DataTapAbility, CharacterData.DataImpact, CharacterData.ProjectileSfx, CharacterData.ProjectileVfx, CharacterData.SubProjectileVfx, subPoolName, mask, CharacterData.ClusterProjectileScale,CharacterData.InflateSubProjectiles, CharacterData.Inflatetime);

            // Only player shots are recorded into the AimingManager, after its previous shot data
            // is cleared.
            if (isPlayer)
            {
                Singleton<AimingManager>.Instance.ClearPreviousShotData();
                projectile.EnableTrajectoryRecording(Singleton<AimingManager>.Instance, true);
            }

            if (CharacterData.WeaponSfx)
            {
                Singleton<SoundManager>.Instance.PlaySoundFX(CharacterData.WeaponSfx.getRandomSfx());
            }

            projectile.FireProjectile(direction, inputStrength, CharacterData.ProjectileScale, true);

            // Replays every particle system in the shoot VFX and schedules the hide after the
            // longest main duration. Example: durations 0.5 and 1.2 hide it after 1.2 s.
            if (_shootVfx && _shootVfx.GetComponentsInChildren<ParticleSystem>().Length > 0)
            {
                _shootVfx.SetActive(true);

                var particles = _shootVfx.GetComponentsInChildren<ParticleSystem>();

                float projectileDuration = 0f;
                foreach (var particle in particles)
                {
                    particle.Play();
                    projectileDuration = Mathf.Max(projectileDuration, particle.main.duration);
                }

                Invoke(nameof(HideShootVfx), projectileDuration);
            }

            OnWeaponUsed?.Invoke();
        }

        public void HideShootVfx()
        {
            _shootVfx.SetActive(false);
        }


        /// <summary>
        /// Maps an aim angle in −180..180 to a −90..90 aiming value. Examples: 45 faces right and
        /// gives InverseLerp(90, −90, 45) = 0.25, which becomes −45. At 135 the model flips,
        /// InverseLerp(90, 270, 135) = 0.25, also −45. At −135, angle360 is 225, giving 0.75 and
        /// then 45.
        /// </summary>
        public void UpdateCharacter(float angle180)
        {
            var angle360 = angle180;
            if (angle360 < 0)
            {
                angle360 += 360;
            }

            float lerp;

            //Flip model and change angle calculation if player is below 180° for the angle or above for the 360°
            if (Mathf.Abs(angle180) <= 90)
            {
                FlipModel(1);
                lerp = Mathf.InverseLerp(90f, -90f, angle180);
            }
            else
            {
                FlipModel(-1);
                lerp = Mathf.InverseLerp(90f, 270f, angle360);
            }

            lerp = Mathf.Lerp(-90f, 90f, lerp);

            mCharacterState.UpdateCharacterAimingAngle(lerp);
        }

        /// <summary>
        /// Registers this instance in the shared hitTarget list once. Only "Head" and "Leg" tags
        /// deal damage. Any other tag leaves damage at 0 but still applies knockback and the
        /// HitHead reaction.
        /// </summary>
        public void Hit(Collider2D touchedCollider, float damage, Vector3 impactPosition, float radius)
        {
            if (!Singleton<ProjectileManager>.Instance.hitTarget.Contains(this))
            {
                Singleton<ProjectileManager>.Instance.hitTarget.Add(this);
            }
            float modifiedDamage = 0f;

            ECharacterState state = ECharacterState.HitHead;
            switch (touchedCollider.tag)
            {
                case "Head":
                    // When CharacterData is unset, the raw damage applies without a multiplier.
                    if (CharacterData)
                    {
                        modifiedDamage = damage * CharacterData.HeadShotMultiplier;
                    }
                    else
                    {
                        modifiedDamage = damage;
                    }

                    state = ECharacterState.HitHead;

                    break;
                case "Leg":
                    if (CharacterData)
                    {
                        modifiedDamage = damage * CharacterData.LegShotMultiplier;
                    }
                    else
                    {
                        modifiedDamage = damage;
                    }

                    state = ECharacterState.HitLeg;

                    break;
            }

            // The sign is +1 when the touched collider is right of the impact and −1 otherwise.
            // The projectile radius scales the push.
            AddKnockBack(Mathf.Sign(touchedCollider.transform.position.x - impactPosition.x), radius);
            // Both totals must be added before HP is reduced. Example: HP 10, MaxHp 100, damage 25
            // adds 10 to the max total and 25 to the other.
            Singleton<ProjectileManager>.Instance.CumulatedDamageMaxOnPlayableInstance += Mathf.Clamp(modifiedDamage, 0, _health.CurrentHp);
            Singleton<ProjectileManager>.Instance.CumulatedDamageOnPlayableInstance += Mathf.Clamp(modifiedDamage, 0, _health.MaxHp);
            _health.CurrentHp -= modifiedDamage;

            CharacterState.RequestState(state);
            CharacterState.StopLook();
            // Init clears this flag again.
            CharacterState.IsFalling = true;
        }

        /// <summary>
        /// Apply physics knockback on the playable instance.
        /// </summary>
        /// <param name="power">Indicates weither the hit did hit from behind or face</param>
        /// <param name="radius">Indicates the power of the projectile hiting.</param>
        public void AddKnockBack(float power, float radius)
        {
            // power is the ±1 direction from Hit. Example: power −1, radius 2, knockback 30 and a
            // multiplier of 1 gives −60.
            physicBehaviour.AddKnockBack(radius * power * knockback * Singleton<ProgressionSystem>.Instance.GetKnockBackMultiplier());
        }
        /// <summary>
        /// Forwards the per-frame update to the physics behaviour when it is present.
        /// </summary>
        public void Update()
        {
            if (physicBehaviour != null)
            {
                physicBehaviour.DoUpdate();
            }

        }
        #region Debug
        /// <summary>
        /// Applies a fixed 150 damage with no knockback and no change to the damage totals.
        /// </summary>
        public void KillMeDebug()
        {
            if (!Singleton<ProjectileManager>.Instance.hitTarget.Contains(this))
            {
                Singleton<ProjectileManager>.Instance.hitTarget.Add(this);
            }

            float damage = 0;

            ECharacterState state = ECharacterState.HitHead;
            //overkill
            damage = 150;
            state = ECharacterState.HitHead;
            _health.CurrentHp -= damage;

            CharacterState.RequestState(state);
            CharacterState.StopLook();
            CharacterState.IsFalling = true;
        }
        #endregion

        #region State managment
        /// <summary>
        /// Base factor in AddKnockBack; subclasses can change it.
        /// </summary>
        protected float knockback = 30;
        /// <summary>
        /// With registered false, the exit callback is cleared, so the taunt never leads to Ready.
        /// Otherwise Ready runs when the state machine reports Taunt as the exiting state. The
        /// assignment replaces any earlier callback.
        /// </summary>
        public virtual void OnMiss(bool registered = true)
        {
            if (!registered)
            {
                CharacterState.OnCharacterStateExit = null;
            }
            else
            {
                CharacterState.OnCharacterStateExit = (exitState) => ReadyOnExpectedState(exitState, ECharacterState.Taunt);
            }

            CharacterState.RequestState(ECharacterState.Taunt);
        }

        /// <summary>
        /// Same as OnMiss(true).
        /// </summary>
        public virtual void OnTaunt()
        {
            CharacterState.OnCharacterStateExit = (exitState) => ReadyOnExpectedState(exitState, ECharacterState.Taunt);
            CharacterState.RequestState(ECharacterState.Taunt);
        }

        public virtual void OnVictory()
        {
            CharacterState.RequestState(ECharacterState.Victory);
        }

        /// <summary>
        /// A dead character never becomes Ready, even when the expected state exits.
        /// </summary>
        public void ReadyOnExpectedState(ECharacterState newState, ECharacterState expectedState)
        {
            if (newState == expectedState && !IsDead)
            {
                Ready();
            }
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void Ready()
        {

        }
        #endregion
        #endregion

        #region Destructible Methods

        /// <summary>
        /// Adds the remaining HP to both damage totals before zeroing it, then deactivates at once.
        /// Example: HP 40 of 100 adds 40 to each.
        /// </summary>
        public virtual void ForceDestroy()
        {
            Singleton<ProjectileManager>.Instance.CumulatedDamageMaxOnPlayableInstance += Mathf.Clamp(_health.CurrentHp, 0, _health.CurrentHp);
            Singleton<ProjectileManager>.Instance.CumulatedDamageOnPlayableInstance += Mathf.Clamp(_health.CurrentHp, 0, _health.MaxHp);
            _health.CurrentHp = 0;
            IsActive = false;
        }

        /// <summary>
        /// Set false when the swim path reports waypoint index 1.
        /// </summary>
        public bool canplaySwimSong = true;
        /// <summary>
        /// Zeroes HP and disables physics, then pushes the character to z = −5. The sequence flips
        /// the model toward the swim direction: right for enemies, left otherwise. It sinks to y =
        /// −1 over waterLevel / FallSpeed seconds (for example 6 / 3 = 2 s), rises to WaterLevel
        /// over ArchimedTime, requests Swimming, swims to an edge and finally deactivates.
        /// </summary>
        public virtual void SwimAndKillMylself(int waterLevel)
        {
            if (HandleBySequence)
                return;
            HandleBySequence = true;
            Singleton<ProjectileManager>.Instance.CumulatedDamageMaxOnPlayableInstance += Mathf.Clamp(_health.CurrentHp, 0, _health.CurrentHp);
            Singleton<ProjectileManager>.Instance.CumulatedDamageOnPlayableInstance += Mathf.Clamp(_health.CurrentHp, 0, _health.MaxHp);
            Health.CurrentHp = 0;
            physicBehaviour.DisablePhysique();
            mCharacterState.RequestState(ECharacterState.Swimming);
            transform.position = new Vector3(transform.position.x, transform.position.y, -5);

            float movementDistance = 0;
            if(this is Enemy)
            {
                movementDistance = 1;
            }
            else
            {
                movementDistance = -1;
            }

            _sequence = DOTween.Sequence();
            _sequence.AppendCallback(() =>
            {
                FlipModel((int)Mathf.Sign(movementDistance));

            }).Append(transform.DOMoveY(-1, waterLevel / CharacterData.CharacterSequenceData.FallSpeed).SetEase(Ease.Linear))
            .Append(transform.DOMoveY(CharacterData.CharacterSequenceData.WaterLevel, CharacterData.CharacterSequenceData.ArchimedTime).SetEase(Ease.Linear))
            .AppendCallback(() => {
                CharacterState.RequestState(ECharacterState.Swimming);
            })
                .Append(SwimToEdges((int)Mathf.Sign(movementDistance)))
                .OnComplete(() => { IsActive = false; })
                .Play();
        }

        /// <summary>
        /// Enemies swim the terrain's sea-limit max distance and players the closest limit
        /// distance. The first waypoint is 8 units along sign; the last is offset by pathDistance
        /// itself, so its sign comes from the terrain. Both sit at y = −0.35, z = −4. Duration is
        /// the straight distance to the last waypoint over RunSpeed.
        /// </summary>
        public Tween SwimToEdges(int sign)
        {
            var pathDistance = 0f;
            if (this is Enemy)
            {
                pathDistance = Singleton<JaltaTor.Terrain.Ground.TerrainGround>.Instance.TerrainData.GetSeaLimitMaxDistance(transform.position);
            }
            else
            {
                pathDistance = Singleton<JaltaTor.Terrain.Ground.TerrainGround>.Instance.TerrainData.GetClosestLimitDistance(transform.position);
            }

            List<Vector3> pathPosition = new List<Vector3>();

            Vector3 firstWaypoint = transform.position;
            firstWaypoint.x += 8 * sign;
            firstWaypoint.y = -0.35f;
            firstWaypoint.z = -4;
            pathPosition.Add(firstWaypoint);

            Vector3 lastWaypoint = transform.position;
            lastWaypoint.x += pathDistance;
            lastWaypoint.y = -0.35f;
            lastWaypoint.z = -4;
            pathPosition.Add(lastWaypoint);

            return transform.DOPath(pathPosition.ToArray(), Vector2.Distance(transform.position, lastWaypoint) / RunSpeed, PathType.Linear, PathMode.Full3D, 10)
                .SetEase(Ease.Linear)
                .OnWaypointChange((i) =>
                {
                    // When the callback reports index 1, the SFX audio source is stopped.
                    if (i == 1)
                    {
                        Singleton<SoundManager>.Instance.StopSfxAudioSource();
                        canplaySwimSong = false;
                    }
                });
        }

        /// <summary>
        /// Moves along x by direction at RunSpeed. Example: direction 4 and RunSpeed 2 make a
        /// 2-second linear move.
        /// </summary>
        public Tween RunInOneDirection(float direction)
        {
            Vector3 tempPosition = transform.position;
            tempPosition.x += direction;
            return transform.DOMove(tempPosition, Vector2.Distance(transform.position, tempPosition) / RunSpeed, false).SetEase(Ease.Linear);
        }
        #endregion

        /// <summary>
        /// Drops the data reference; FireProjectile checks for null CharacterData and logs instead
        /// of firing.
        /// </summary>
        protected virtual void OnDestroy()
        {
            CharacterData = null;
        }
    }

}
