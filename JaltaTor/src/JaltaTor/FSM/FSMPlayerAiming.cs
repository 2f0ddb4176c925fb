/*
 * Drives aiming: entry shows the aiming line, routes PlayerController's aim and camera-lerp
 * callbacks to AimingManager and CameraManager, and seeds both with the current SOController
 * values so they are correct before the first input. A fire press with canFire hides the line,
 * passes direction and strength to AfterShot and continues. A refused fire, a CanAimChanged(false)
 * or the close button cancels and goes back. Selecting a power-up stops aiming and takes alternate
 * branch POWERUP.
 */
using JaltaTor.Players;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPlayerAiming : GameStateMachinePanel
	{
		private const int POWERUP = 0;
		private Coroutine placeAimingLineCoroutine;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			// MyController must be an SOController here; otherwise the cast yields null and
			// reading its fields below throws.
			SOController controller = Singleton<PlayerController>.Instance.MyController as SOController;

			Singleton<AimingManager>.Instance.Show();
			// Assigned with =, so this replaces any earlier OnAimingUpdated handler rather than
			// adding to it.
			Singleton<PlayerController>.Instance.OnAimingUpdated = Singleton<AimingManager>.Instance.UpdateAimingLinePos;
			Singleton<AimingManager>.Instance.UpdateAimingLinePos(controller.OpposedDirection, controller.NormalizedStrength, controller.CurrentAngle, controller.CanFire);

			Singleton<PlayerController>.Instance.Aim();
			Singleton<PlayerController>.Instance.OnCameraLerpChanged = Singleton<CameraManager>.Instance.UpdateAimingCamera;
			Singleton<CameraManager>.Instance.UpdateAimingCamera(controller.NormalizedCameraLerp);

			Singleton<PlayerController>.Instance.OnFirePressed += this.FirePressed;
			Singleton<PlayerController>.Instance.CanAimChanged += this.AimingCancelled;
			Singleton<UIGameManager>.Instance.OnCloseBtnPressed += CancelAiming;
		}

		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();

			// Power-up selection is hooked here, while the other handlers are added in
			// OnStateEnter; UnRegisterForEvent removes all of them.
			Singleton<PowerUpManager>.Instance.OnPowerUpSelected += this.GoToPowerUpState;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<PlayerController>.Instance.OnFirePressed -= this.FirePressed;
			Singleton<PlayerController>.Instance.CanAimChanged -= this.AimingCancelled;
			Singleton<UIGameManager>.Instance.OnCloseBtnPressed -= CancelAiming;
			Singleton<PowerUpManager>.Instance.OnPowerUpSelected -= GoToPowerUpState;
			Singleton<PlayerController>.Instance.OnAimingUpdated -= Singleton<AimingManager>.Instance.UpdateAimingLinePos;
			Singleton<PlayerController>.Instance.OnCameraLerpChanged -= Singleton<CameraManager>.Instance.UpdateAimingCamera;
		}

		private void FirePressed(Vector3 direction, float strength, bool canFire)
		{
			if (canFire)
			{
				Singleton<AimingManager>.Instance.Hide();
				Singleton<AimingManager>.Instance.AfterShot(direction, strength);
				OnContinue();
			}
			else
			{
				this.CancelAiming();
			}
		}

		private void AimingCancelled(bool canAim)
		{
			if (!canAim)
			{
				this.CancelAiming();
			}
		}

		public void CancelAiming()
		{
			Singleton<AimingManager>.Instance.Cancel();
			Singleton<PlayerController>.Instance.StopAiming();
            // Cancelling also stops the owner's current character state before going back.
            Singleton<PlayerManager>.Instance.GetOwner().CharacterState.StopCurrentState();
			OnPrevious();
		}

		/// <summary>
		/// Unlike CancelAiming, this leaves the owner's character state running before taking
		/// alternate branch POWERUP (0).
		/// </summary>
		private void GoToPowerUpState(PowerUpDatabase.EPowerUpName powerUp)
		{
			Singleton<PlayerController>.Instance.StopAiming();
			Singleton<AimingManager>.Instance.Cancel();
			OnAlternate(POWERUP);
		}
		#region miscallaneous
		protected override bool SendScreenEnter()
		{
			return false;
		}

        #endregion
    }
}
