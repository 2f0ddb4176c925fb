/*
 * Heal power-up that, once the owner's health is low enough, heals every player by a share of
 * their own maximum and signals completion straight away.
 */
using UnityEngine;
using JaltaTor;

public class HealPowerUpController : APowerUpController
{
    [Range(0, 1)]
    public float healPersent = 0.5f;
    [Range(0, 1)]
    public float healthUsablePercent = 0.75f;
    
    public override PowerUpDatabase.EPowerUpName PowerUpToId
    {
        get { return PowerUpDatabase.EPowerUpName.HealPowerUp; }
    }

    public override bool IsUsable
    {
        get
        {
            Health health = PlayerManager.Instance.GetOwner().Health;
            // Example: with 200 max HP and 0.75, it becomes usable at 150 HP or less; only the
            // owner is checked.
            return health.CurrentHp <= health.MaxHp * healthUsablePercent;
        }
    }

    public override bool UsePowerUp()
    {
        if (!IsUsable)
        {
            return false;
        }
        
        foreach (JaltaTor.PlayableInstance playableInstance in PlayerManager.Instance.GetAll())
        {
            // The cast truncates, so 75 max HP at 0.5 adds 37.
            playableInstance.Health.CurrentHp += (int)(playableInstance.Health.MaxHp * healPersent);
        }

        ProjectileManager.Instance.shotType = ShotType.SuportPower;
        APowerUpController.OnPowerUpFinished?.Invoke();
        return true;
    }
}
