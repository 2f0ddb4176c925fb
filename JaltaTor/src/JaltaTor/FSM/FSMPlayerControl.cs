/*
 * Sets up the player's turn and routes it onward. Entry goes straight to OnLose when no player is
 * alive. Otherwise it clears projectiles and triggers, shows the previous shot, enables the
 * controller and starts a coroutine that waits for the camera to recenter. Only after that wait
 * are the aim, power-up and free-look handlers hooked, the aiming camera and line reset, and the
 * owner model flipped with 1. During a LearnToShoot tutorial step the help gesture is also
 * started. Gaining aim continues, a power-up takes alternate POWERUP (0) and free-look takes
 * alternate FREELOOK (1).
 */
using System.Collections;
using JaltaTor.Players;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPlayerControl : GameStateMachinePanel, IStateMachineGate
	{
		private const int POWERUP = 0;
		private const int FREELOOK = 1;

        /// <summary>
        /// Set when free-look is chosen, so a CanAimChanged(true) arriving afterwards does not also
        /// continue to aiming. It is reset on every entry.
        /// </summary>
        private bool IsGoingToFreeLook;
		private Coroutine waitForCameraCoroutine;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			// With zero living players nothing else is set up: no controller, handlers or
			// coroutine.
			if (Singleton<PlayerManager>.Instance.GetAllAlive().Count == 0)
			{
				this.OnLose();
				return;
			}

			Singleton<ProjectileManager>.Instance.Clear();
			Singleton<PlayerManager>.Instance.ResetAllTriggers();
			Singleton<EnemyManager>.Instance.ResetAllTriggers();

			Singleton<AimingManager>.Instance.DisplayPreviousShot(true);

            Singleton<PlayerController>.Instance.Prepare();
            Singleton<PlayerController>.Instance.EnableController();

            IsGoingToFreeLook = false;

			if (this.waitForCameraCoroutine == null)
				this.waitForCameraCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{

			base.OnStateExit(animator, animatorStateInfo, layerIndex);
            if (this.waitForCameraCoroutine != null)
			{
                Singleton<CoroutineManager>.Instance.StopCoroutine(this.waitForCameraCoroutine);
                this.waitForCameraCoroutine = null;
			}
            // IsInstantiated is tested first, so the && chain never reaches TutoManager.Instance
            // when none exists. The help gesture is stopped only in a LearnToShoot step while its
            // coroutine runs, and the handle is nulled so a later entry can start a fresh one.
            if(Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid() && Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToShoot && Singleton<AimingManager>.Instance.HelpGestureCoroutine != null)
            {
                Singleton<AimingManager>.Instance.StopHelpGesture();
                Singleton<CoroutineManager>.Instance.StopCoroutine(Singleton<AimingManager>.Instance.HelpGestureCoroutine);
                Singleton<AimingManager>.Instance.HelpGestureCoroutine = null;
            }
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });

            // Aim changes are ignored only in a LearnToScoot step where the player has neither
            // scouted nor succeeded a first shot. For example, with LearnToScoot true, HaveScout
            // false and HaveSucceedFirstShot false the flag becomes false; flipping any one of
            // them keeps it true.
            bool canListenToCanAim = true;
            if(Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid() && Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToScoot && !Singleton<TutoManager>.Instance.HaveScout && !Singleton<TutoManager>.Instance.HaveSucceedFirstShot)    
            {
                canListenToCanAim = false;
            }
            if (canListenToCanAim)
            {
                Singleton<PlayerController>.Instance.CanAimChanged += this.GoToAimingState;
            }

			Singleton<PowerUpManager>.Instance.OnPowerUpSelected += this.GoToPowerUpState;
			Singleton<UIGameManager>.Instance.OnGoToFreeLook += this.GoToFreeLookState;

            Singleton<CameraManager>.Instance.ResetAimingCamera();
            Singleton<AimingManager>.Instance.ResetAimingLine();

			Singleton<PlayerManager>.Instance.GetOwner().FlipModel(1);

            // The gesture starts in a LearnToShoot step when scouting is not required or has
            // already happened, and only if no gesture coroutine is running; it receives
            // HaveSucceedFirstShot as its argument.
            if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid() && Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToShoot)
            {
                if ((!Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToScoot || Singleton<TutoManager>.Instance.HaveScout))
                {
                    if(Singleton<AimingManager>.Instance.HelpGestureCoroutine == null)
                    {
                        Singleton<AimingManager>.Instance.HelpGesture = true;
                        Singleton<AimingManager>.Instance.HelpGestureCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(Singleton<AimingManager>.Instance.HelpGestureFct(Singleton<TutoManager>.Instance.HaveSucceedFirstShot));
                    }
                }
            }
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();
            // Removing a handler that was never added leaves the event unchanged, so this has no
            // effect when WaitForCamera skipped the subscription.
            Singleton<PlayerController>.Instance.CanAimChanged -= this.GoToAimingState; 
			Singleton<PowerUpManager>.Instance.OnPowerUpSelected -= this.GoToPowerUpState;
			Singleton<UIGameManager>.Instance.OnGoToFreeLook -= this.GoToFreeLookState;
		}

		private void GoToPowerUpState(PowerUpDatabase.EPowerUpName powerUp)
		{
			OnAlternate(POWERUP);
		}

		private void GoToFreeLookState()
		{
            // Set before OnAlternate, so aim events raised during the transition are dropped by
            // GoToAimingState.
            IsGoingToFreeLook = true;
            if(Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
            {
                // Marking scouting done removes the aim block in WaitForCamera on the next entry.
                Singleton<TutoManager>.Instance.HaveScout = true;
            }
			OnAlternate(FREELOOK);
			Singleton<AimingManager>.Instance.Hide();
		}

		private void GoToAimingState(bool canAim)
		{
            if (canAim && !IsGoingToFreeLook)
            {
			    OnContinue();
            }
		}
		#region miscellaneous

		protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}
}
