/*
 * Tracks enemy projectiles in flight. If none exist, the state continues at once; otherwise, each
 * alive player watches the first projectile through its head locator. The state continues when
 * ProjectileManager raises OnExpectedProjectileEmpty. On exit, the look is stopped for every
 * player, alive or not, and the enemy manager moves to the next enemy.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMEnemyProjectile : GameStateMachinePanel
    {
        public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );

            // Continuing early also keeps the indexing of refProjectiles[0] from running on an
            // empty list.
            if ( Singleton<ProjectileManager>.Instance.refProjectiles.Count == 0 )
            {
                OnContinue();
                return;
            }

            foreach ( Player player in Singleton<PlayerManager>.Instance.GetAllAlive() )
                player.CharacterState.StartLook( Singleton<ProjectileManager>.Instance.refProjectiles[0].transform, player.HeadLocator );
        }

        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            base.OnStateExit( animator, stateInfo, layerIndex );

            foreach ( Player player in Singleton<PlayerManager>.Instance.GetAll() )
                player.CharacterState.StopLook();

            // Moves to the next enemy on exit, so the following enemy-turn state reads the new
            // current enemy.
            Singleton<EnemyManager>.Instance.SetNextEnemy();
        }

        private void OnCharacterTouch( bool isEnemy, ECharacterState hitPart, float damage )
        {
            Singleton<ProjectileManager>.Instance.CumulatedDamageOnPlayableInstance += damage;
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<ProjectileManager>.Instance.OnExpectedProjectileEmpty += OnExpectedProjectileEmpty;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<ProjectileManager>.Instance.OnExpectedProjectileEmpty -= OnExpectedProjectileEmpty;
        }

        public void OnExpectedProjectileEmpty()
        {
            OnContinue();
        }

        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
