/*
 * Routes the battle to a reaction branch after each shot. On entry the projectile manager first
 * classifies the shot; if either side is wholly dead, the state continues at once. Otherwise
 * SwitchOnShotType chooses alternate 1, 2, 3 or 4, or OnContinue, from the shot type and the first
 * hit target. The three GoTo helpers exist only to name alternates 1 to 3.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMReactionHub : GameStateMachinePanel
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            // Must run before the checks below, because SwitchOnShotType reads the shotType and
            // hitTarget that it sets.
            Singleton<ProjectileManager>.Instance.DefineShotType();

            // A finished battle skips every reaction and goes straight to OnContinue.
            if (Singleton<EnemyManager>.Instance.IsEveryOneDead() || Singleton<PlayerManager>.Instance.IsEveryOneDead()) { OnContinue(); return; }

            SwitchOnShotType();
        }

        public void SwitchOnShotType()
        {
            switch (Singleton<ProjectileManager>.Instance.shotType)
            {
                case (ShotType.ExceptionalShot):
                    // Only hitTarget[0] is looked at; a Player gives alternate 2, an Enemy
                    // alternate 1, anything else alternate 3, and an empty list OnContinue.
                    if (Singleton<ProjectileManager>.Instance.hitTarget.Count > 0)
                    {
                        if (Singleton<ProjectileManager>.Instance.hitTarget[0] is Player)
                            GoToPlayerHitTargetReaction();
                        else if (Singleton<ProjectileManager>.Instance.hitTarget[0] is Enemy)
                            GoToEnemyHitTargetReaction();
                        else
                            GoToTauntReaction();
                    }
                    else
                        OnContinue();
                    break;
                case (ShotType.WeakShot):
                case (ShotType.GoodShot):
                case (ShotType.DamagePower):
                    // This case uses the same routing as ExceptionalShot.
                    if (Singleton<ProjectileManager>.Instance.hitTarget.Count > 0)
                    {
                        if (Singleton<ProjectileManager>.Instance.hitTarget[0] is Player)
                            GoToPlayerHitTargetReaction();
                        else if (Singleton<ProjectileManager>.Instance.hitTarget[0] is Enemy)
                            GoToEnemyHitTargetReaction();
                        else
                            GoToTauntReaction();
                    }
                    else
                        OnContinue();
                    break;
                case (ShotType.SuportPower):
                    // A support power always leads to alternate 3, whatever was hit.
                    GoToTauntReaction();
                    break;
                case (ShotType.Miss):
                case (ShotType.CloseMiss):
                    // Random.value lies in [0, 1], so about 15% of misses and close misses lead to
                    // alternate 3 and the rest to alternate 4.
                    if (Random.value < 0.15f)
                        GoToTauntReaction();
                    else
                        OnAlternate(4);
                    // Shot types not listed select no branch and leave the state where it is.
                    break;
            }
        }

        public void GoToEnemyHitTargetReaction()
        { 
            OnAlternate(1);
        }

        public void GoToPlayerHitTargetReaction()
        { 
            OnAlternate(2); 
        }

        /// <summary>
        /// Alternate 3 is the fallback for any target that is neither a Player nor an Enemy.
        /// </summary>
        public void GoToTauntReaction() { OnAlternate(3); }

        /// <summary>
        /// Returns false here, as in every state shown except FSMWin.
        /// </summary>
        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
