/*
 * Damage power-up that plays a timeline between the owner and the current enemy, then applies
 * fixed damage and a head-hit reaction when the timeline ends.
 */
using UnityEngine;
using JaltaTor;
using Sequence = JaltaTor.Timeline.Sequence;

public class UniqueDamagePowerUpController : APowerUpController
{
    public PowerUpTimeline powerUpTimeline;

    private PowerUpTimeline powerUpTimelineInstance;
    
    public int damage = 50;
    
    public override PowerUpDatabase.EPowerUpName PowerUpToId
    {
        get { return PowerUpDatabase.EPowerUpName.RocketPowerUp; }
    }

    public override void Init()
    {
        base.Init();
        
    }

    public override bool UsePowerUp()
    {
        target = EnemyManager.Instance.GetCurrent();
        powerUpTimelineInstance = Instantiate(powerUpTimeline);
        powerUpTimelineInstance.SetCharacters(PlayerManager.Instance.GetOwner(), target);
        // Completion is signalled in DoDamage, not here, so OnPowerUpFinished waits for the
        // timeline.
        powerUpTimelineInstance.OnSequenceEnded += DoDamage;
        powerUpTimelineInstance.Play();

        ProjectileManager.Instance.shotType = ShotType.DamagePower;
        return true;
    }
    
    public void DoDamage(Sequence seq)
    {
        // Unsubscribing first makes each timeline instance deal damage once; target was stored by
        // UsePowerUp.
        powerUpTimelineInstance.OnSequenceEnded -= DoDamage;

        target.Health.CurrentHp -= damage;
        target.CharacterState.RequestState(ECharacterState.HitHead);
        APowerUpController.OnPowerUpFinished?.Invoke();
    }
}
