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
        // Always returns false, so this power-up never reports a successful use.
        return false;
    }
    
    /// <summary>
    /// Called when the timeline sequence ends. It first removes itself from that event so the
    /// damage is applied only once.
    /// </summary>
    public void DoDamage(Sequence seq)
    {
        powerUpTimelineInstance.OnSequenceEnded -= DoDamage;

        // Applies a flat damage amount and then asks the target to play the head-hit state.
        target.Health.CurrentHp -= damage;
        target.CharacterState.RequestState(ECharacterState.HitHead);
        APowerUpController.OnPowerUpFinished?.Invoke();
    }
}
