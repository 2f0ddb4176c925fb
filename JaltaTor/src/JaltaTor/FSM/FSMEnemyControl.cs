/*
 * Runs one enemy turn. On entering, it clears projectiles and resets every trigger, and wins at
 * once if no enemy is left. Otherwise, it records the alive players' positions and starts a
 * coroutine that waits for the camera before starting the current enemy's AI. The turn ends when
 * that enemy raises OnWeaponUsed, which is wired to OnContinue. The coroutine handle guards
 * against duplicate starts and is stopped on exit.
 */
using UnityEngine;
using System.Collections;

namespace JaltaTor.FSM
{
    /// <summary>
    /// Gère un tour de la part du raton laveur
    /// </summary>
    public class FSMEnemyControl : GameStateMachinePanel, IStateMachineGate
    {
	    protected Coroutine coroutine;

		public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );

            Singleton<ProjectileManager>.Instance.Clear();

            // Reset all triggers
            Singleton<PlayerManager>.Instance.ResetAllTriggers();
            Singleton<EnemyManager>.Instance.ResetAllTriggers();

           	// Returning here skips the position recording and the AI start when there is nobody
           	// left to act.
           	if ( Singleton<EnemyManager>.Instance.IsEveryOneDead() )
            {
				OnWin();
                return;
            }

			foreach ( Player player in Singleton<PlayerManager>.Instance.GetAllAlive() )
				Singleton<ProjectileManager>.Instance.lastPlayersPositions.Add( player.transform.position );

			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrent();

            if ( coroutine == null )
				coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine( WaitForCamera() );
        }

        /// <summary>
        /// Waits one frame, then waits for the camera to recenter. It checks again for a win,
        /// because enemies can die during the wait, before starting the AI.
        /// </summary>
        public IEnumerator WaitForCamera()
        {
            yield return null;
            yield return new WaitUntil( () => Singleton<CameraManager>.Instance.IsRecentered );

            if ( Singleton<EnemyManager>.Instance.IsEveryOneDead() )
            {
                OnWin();
            }

            else
                Singleton<EnemyManager>.Instance.GetCurrent().StartAI();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
			// Subscribes to the enemy that is current when the state registers, so that enemy's
			// weapon use advances the machine.
			Singleton<EnemyManager>.Instance.GetCurrent().OnWeaponUsed += OnContinue;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
			// Checks IsInstantiated and a null enemy before unsubscribing, so no handler removal
			// is attempted when the manager or the current enemy is missing.
			if ( Singleton<EnemyManager>.IsInstantiated )
			{
				Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrent();

				if ( enemy != null )
					enemy.OnWeaponUsed -= OnContinue;
			}
        }

        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {

            if ( coroutine != null )
            {
				Singleton<CoroutineManager>.Instance.StopCoroutine( coroutine );
                coroutine = null;
            }

            base.OnStateExit( animator, stateInfo, layerIndex );
        }

        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
