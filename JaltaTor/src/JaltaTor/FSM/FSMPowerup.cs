/*
 * Handles the power-up choice: entry requests the owner's PowerCasting state. The UI launch button
 * launches the current power-up and requests PowerLaunching only when it is usable.
 * PowerUpManager's OnPowerUpLaunch then continues the state. The previous button clears the
 * selection to None, stops the owner's state and goes back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPowerup : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			Singleton<PlayerManager>.Instance.GetOwner().CharacterState.RequestState(ECharacterState.PowerCasting);
		}

		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();

			// Continuing is driven by PowerUpManager's launch event, not directly by the UI
			// button.
			Singleton<PowerUpManager>.Instance.OnPowerUpLaunch += this.OnContinue;
			Singleton<UIGameManager>.Instance.OnPowerUpLaunched += LaunchPowerUp;
			Singleton<UIGameManager>.Instance.OnPreviousButton += this.Previous;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<PowerUpManager>.Instance.OnPowerUpLaunch -= this.OnContinue;
			Singleton<UIGameManager>.Instance.OnPowerUpLaunched -= LaunchPowerUp;
			Singleton<UIGameManager>.Instance.OnPreviousButton -= this.Previous;
		}

		public void LaunchPowerUp()
		{
            // When the power-up is not usable, the button press does nothing and the state stays
            // put.
            if (Singleton<PowerUpManager>.Instance.GetCurentPowerUp().IsUsable)
		    {
                Singleton<PowerUpManager>.Instance.LaunchPowerUp();
            Singleton<PlayerManager>.Instance.GetOwner().CharacterState.RequestState(ECharacterState.PowerLaunching);
		    }
		}

		public void Previous()
		{
			Singleton<PowerUpManager>.Instance.SetSelectedPowerUp(PowerUpDatabase.EPowerUpName.None);
            Singleton<PlayerManager>.Instance.GetOwner().CharacterState.StopCurrentState();
			this.OnPrevious();
		}

		#region miscallaneous
		protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}
}
