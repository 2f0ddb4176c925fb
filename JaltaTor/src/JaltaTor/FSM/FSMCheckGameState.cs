/*
 * Decides after a turn whether the battle is won, lost or goes on, and leaves the state through
 * OnWin, OnLose or OnContinue. The decision runs in a coroutine so it can wait for the
 * shoot-accuracy and pick-up panel sequences, or for the camera to recenter. A stored coroutine
 * handle prevents duplicate starts and is stopped on exit. On exit, the camera targets are also
 * refreshed for whichever side still has someone alive.
 */
using UnityEngine;
using System.Collections;

namespace JaltaTor.FSM
{
    /// <summary>
    /// Vérifie si le joueur est mort ou non
    /// </summary>
    public class FSMCheckGameState : GameStateMachinePanel
    {
		/// <summary>
		/// Set when the coroutine starts and reset to null only in OnStateExit.
		/// </summary>
		private Coroutine waitForRewardsCoroutine;

		public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );

            // Entering again without an exit in between does not start a second check.
            if ( waitForRewardsCoroutine == null )
				waitForRewardsCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine( WaitForRewards() );
        }

        /// <summary>
        /// The win case is tested before the lose case, so if every enemy and every player is dead,
        /// OnWin is called. Both outcomes wait until the accuracy sequence ends and then until the
        /// pick-up sequence ends.
        /// </summary>
        public IEnumerator WaitForRewards()
        {
        	// WIN
            if ( Singleton<EnemyManager>.Instance.IsEveryOneDead() )
            {
                yield return new WaitUntil( () => ((UIShootAccuracy)Singleton<UIGameManager>.Instance.GetPanel( EGamePanelID.UIShootAccuracy )).IsSequenceEnded() );
                yield return new WaitUntil(() => ((UIPickUp)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIPickUp)).IsSequenceEnded());

                OnWin();
            }
        	// LOSE
            else if ( Singleton<PlayerManager>.Instance.IsEveryOneDead() )
            {
                yield return new WaitUntil( () => ((UIShootAccuracy)Singleton<UIGameManager>.Instance.GetPanel( EGamePanelID.UIShootAccuracy )).IsSequenceEnded() );
                yield return new WaitUntil(() => ((UIPickUp)Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIPickUp)).IsSequenceEnded());

                OnLose();
            }
			// CONTINUE
            else
            {
                // In the continue case, a running accuracy sequence only delays the check by one
                // frame. After that, the coroutine waits for the camera to recenter before
                // continuing.
                if ( !((UIShootAccuracy)Singleton<UIGameManager>.Instance.GetPanel( EGamePanelID.UIShootAccuracy )).IsSequenceEnded() )
                    yield return null;

                yield return new WaitUntil( () => Singleton<CameraManager>.Instance.IsRecentered );
                OnContinue();
            }
        }

        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            // Stopping the coroutine here means a state left early cannot fire OnWin, OnLose or
            // OnContinue afterwards.
            if ( waitForRewardsCoroutine != null )
            {
                Singleton<CoroutineManager>.Instance.StopCoroutine( waitForRewardsCoroutine );
                waitForRewardsCoroutine = null;
            }

        	// Refresh Players
	        if (Singleton<PlayerManager>.Instance.GetAllAlive().Count > 0)
	        {
		        // Refreshes the camera targets only when someone on that side is alive, because
		        // the refresh reads head colliders from the owner or the current enemy.
		        Singleton<CameraManager>.Instance.Refresh( ECameraId.Tom, Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform );
		        Singleton<CameraManager>.Instance.Refresh( ECameraId.TomAiming, Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform );
	        }

	        // Refresh Enemies
	        if (Singleton<EnemyManager>.Instance.GetAllAlive().Count > 0)
	        {
		        Singleton<CameraManager>.Instance.Refresh( ECameraId.Raccoon, Singleton<EnemyManager>.Instance.GetCurrent().HeadCollider.transform );
		        Singleton<CameraManager>.Instance.Refresh( ECameraId.RaccoonAiming, Singleton<EnemyManager>.Instance.GetCurrent().HeadCollider.transform );
	        }

            base.OnStateExit( animator, stateInfo, layerIndex );
        }

        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
