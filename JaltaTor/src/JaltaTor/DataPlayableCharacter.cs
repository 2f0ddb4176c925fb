/*
 * Inspector data shared by player and enemy characters: health, hit multipliers, mass, icon, and
 * references to projectile, trajectory, impact, tap-ability, effect and sound assets, plus
 * projectile scale, inflate settings and the motion tuning asset. DataPlayer and DataEnemy derive
 * from it without adding fields, so everything here applies to both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor
{
    [System.Serializable]
    public class DataPlayableCharacter : DataCharacter
    {
        [SerializeField] private int maxHp = 4;
        public int MaxHp => maxHp;

        [SerializeField] private float _headShotMultiplier = 1.5f;
        public float HeadShotMultiplier => _headShotMultiplier;

        [SerializeField] private float _legShotMultiplier = 1f;
        public float LegShotMultiplier => _legShotMultiplier;

        [SerializeField] private float _mass = 1f;
        public float Mass => _mass;

        [SerializeField] private Sprite characterMiniIcon;
        public Sprite CharacterMiniIcon => characterMiniIcon;

        [Header("Projectile")]
        [SerializeField] private ProjectileParameters _projectileParameters;
        /// <summary>
        /// Property names differ from their fields: DataWeapon wraps _projectileParameters, and
        /// DataTrajectory, DataImpact and DataTapAbility wrap the behaviour fields below, which
        /// matters when matching code to inspector names.
        /// </summary>
        public ProjectileParameters DataWeapon => _projectileParameters;

        [SerializeField] private TrajectoryData _trajectoryBehavior;
        public TrajectoryData DataTrajectory => _trajectoryBehavior;

        [SerializeField] private ImpactData _impactBehavior;
        public ImpactData DataImpact => _impactBehavior;

        [SerializeField] private TapAbilityData _tapAbility;
        public TapAbilityData DataTapAbility => _tapAbility;

        [Header("Vfx")]
        
        [FormerlySerializedAs("_WeaponVfx")][SerializeField] private WeaponVfx _weaponVfx;
        public WeaponVfx WeaponVfx => _weaponVfx;

        [FormerlySerializedAs("_ProjectileGenericVfx")][SerializeField] private ProjectileVfx _projectileVfx;
        public ProjectileVfx ProjectileVfx => _projectileVfx;

        [FormerlySerializedAs("_SubProjectileSpecificVfx")][SerializeField] private ProjectileVfx _subProjectileVfx;
        public ProjectileVfx SubProjectileVfx => _subProjectileVfx;
        
        [Header("Sound")]
        
        [SerializeField] private ProjectileSfx _projectileSfx;
        public ProjectileSfx ProjectileSfx => _projectileSfx;

        [SerializeField] private WeaponSfx _weaponSfx;
        public WeaponSfx WeaponSfx => _weaponSfx;
        
        [SerializeField] private VoicesSfx _voicesSfx;
        public VoicesSfx VoicesSfx => _voicesSfx;
        
        [SerializeField] private RaccoonsSfx _raccoonsSfx;
        public RaccoonsSfx RaccoonsSfx => _raccoonsSfx;
        
        [SerializeField] private BossSfx _bossSfx;
        public BossSfx BossSfx => _bossSfx;
        
        [SerializeField] private AnimalVoicesSfx _animalVoiceSfx;
        public AnimalVoicesSfx AnimalVoicesSfx => _animalVoiceSfx;
        
        [SerializeField] private float _scaleFactor = 1;
        /// <summary>
        /// ProjectileScale exposes _scaleFactor, while ClusterProjectileScale wraps the separate
        /// _clusterScaleFactor; both default to 1.
        /// </summary>
        public float ProjectileScale =>_scaleFactor;
        
        [SerializeField] private float _clusterScaleFactor = 1;
        public float ClusterProjectileScale => _clusterScaleFactor;

        [SerializeField] private float _inflateTime = 1f;
        public float Inflatetime => _inflateTime;

        [SerializeField] private bool _inflateSubProjectiles = true;
        public bool InflateSubProjectiles => _inflateSubProjectiles;

        [SerializeField] private CharacterSequenceData _characterSequenceData;
        public CharacterSequenceData CharacterSequenceData => _characterSequenceData;

        [Header("Tmp pool name and projectiles")]
        public List<GameObject> projectilePrefab;
        public List<GameObject> transformedProjectilePrefab;
    }
}
