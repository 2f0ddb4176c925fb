/*
 * Tracks the projectiles in flight for one shot and scores the shot once they are done.
 * AddProjectile and RemoveProjectile keep refProjectiles free of duplicates and raise
 * OnExpectedProjectileEmpty when the last one leaves. The damage totals and target lists are
 * public and only reset here. DefineShotType turns them into a coin drop and a ShotType, and Clear
 * resets the per-shot state before the next shot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
namespace JaltaTor
{
    public class ProjectileManager : Singleton<ProjectileManager>
    {
        /// <summary>
        /// Projectiles currently counted for this shot; emptied by RemoveProjectile or Clear.
        /// </summary>
        public List<Projectile> refProjectiles = new List<Projectile>();
        public List<PlayableInstance> potentialTargets = new List<PlayableInstance>();
        public List<PlayableInstance> hitTarget = new List<PlayableInstance>();

        //Position need to be cached because transform.position is change after destroy of gameobject
        public List<Vector3> lastPlayersPositions = new List<Vector3>(); 
        /// <summary>
        /// Raised when RemoveProjectile takes out the last counted projectile, not when Clear
        /// empties the list.
        /// </summary>
        public System.Action OnExpectedProjectileEmpty;

        public ShotType shotType; 
        public System.Action OnTapRequested;

        /// <summary>
        /// The first total decides the shot grade; the Max total sets the base coin count.
        /// </summary>
        public float CumulatedDamageOnPlayableInstance = 0;
        public float CumulatedDamageMaxOnPlayableInstance = 0;

        public int coinDrop = 0;
        public int numberOfRaccoonDead = 0;

        /// <summary>
        /// coinDrop is not reset here; DefineShotType overwrites it. shotType goes back to None, so
        /// only a power-up used this turn has set it when DefineShotType runs.
        /// </summary>
        public void Clear()
        {
            refProjectiles.Clear();
            potentialTargets.Clear();
            hitTarget.Clear();

            lastPlayersPositions.Clear();
            CameraManager.Instance.UnregisterAllProjectiles();
            CumulatedDamageOnPlayableInstance = 0;
            CumulatedDamageMaxOnPlayableInstance = 0;
            numberOfRaccoonDead = 0;
            shotType = ShotType.None;
        }

        public void DefineShotType()
        {
            // Example: max damage 45 with coin adjustment 10 gives ceil(4.5) = 5 coins; with total
            // enemy MaxHp 200 and exceptional threshold 0.5, damage 120 passes 100, so it is an
            // ExceptionalShot, and a multiplier of 1.5 makes ceil(7.5) = 8 coins.
            if (CumulatedDamageOnPlayableInstance > 0)
            {
                coinDrop = Mathf.CeilToInt(CumulatedDamageMaxOnPlayableInstance/ProgressionSystem.Instance.GetCoinAjustement());
                float maxHp = 0;
                for(int i = 0; i < EnemyManager.Instance.GetAll().Count; i++)
                {
                    maxHp += EnemyManager.Instance.GetAll()[i].Health.MaxHp;
                }

                // Exceptional is checked first, so a shot passing both thresholds gets only that
                // multiplier; a shot below both is weak and keeps the base coins.
                if (CumulatedDamageOnPlayableInstance >= ProgressionSystem.Instance.GetExceptionalThreshold() * maxHp)
                {
                    coinDrop  = Mathf.CeilToInt(coinDrop * ProgressionSystem.Instance.GetExceptionalMultiplier());
                    shotType =  ShotType.ExceptionalShot;
                }
                else if (CumulatedDamageOnPlayableInstance >= ProgressionSystem.Instance.GetGoodThreshold() * maxHp)
                {
                    coinDrop  = Mathf.CeilToInt(coinDrop * ProgressionSystem.Instance.GetGoodMultiplier());
                    shotType =  ShotType.GoodShot;
                }
                else
                    shotType =  ShotType.WeakShot;
            }
            else
            {
                // A shot that does no damage still drops one coin; a power-up keeps the shot type
                // it set, otherwise having potential targets turns a miss into a close miss.
                coinDrop = 1;
                if (shotType == ShotType.SuportPower || shotType == ShotType.DamagePower)
                    return;
                if (potentialTargets.Count > 0)
                    shotType = ShotType.CloseMiss;
                else
                    shotType = ShotType.Miss;
            } 
        }

        /// <summary>
        /// A projectile already in the list is ignored, so the camera registers it at most once;
        /// with camerafollow false the camera never tracks it.
        /// </summary>
        public void AddProjectile(Projectile projectile, bool camerafollow)
        {
            if (!refProjectiles.Contains(projectile))
            {
                refProjectiles.Add(projectile);
                if(camerafollow)
                    CameraManager.Instance.RegisterProjectile(projectile);
            }
        }

        /// <summary>
        /// Removing an unknown projectile does nothing, so the empty event fires once each time the
        /// list drains through here.
        /// </summary>
        public void RemoveProjectile(Projectile projectile)
        {
            if (refProjectiles.Contains(projectile))
            {
                refProjectiles.Remove(projectile);
                if (refProjectiles.Count <= 0)
                    OnExpectedProjectileEmpty?.Invoke();
            }
        }
    }

}
