/*
 * Plays the selected power-up: its target is added to ProjectileManager.hitTarget and the Raccoon
 * camera is refreshed on the target's head collider. When the static OnPowerUpFinished fires, the
 * owner's character state is stopped and the state continues.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPowerUpSequence : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			// Once the target is in hitTarget, code that reads that list, such as the hit count in
			// FSMPlayerPhysics, counts it as hit.
			Singleton<ProjectileManager>.Instance.hitTarget.Add(Singleton<PowerUpManager>.Instance.GetCurentPowerUp().target);
			Singleton<CameraManager>.Instance.Refresh(ECameraId.Raccoon, Singleton<PowerUpManager>.Instance.GetCurentPowerUp().target.HeadCollider.transform);
		}

		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();

			// OnPowerUpFinished is static on APowerUpController, so UnRegisterForEvent has to
			// remove this handler.
			APowerUpController.OnPowerUpFinished += this.OnPowerUpFinished;
		}
        
		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			APowerUpController.OnPowerUpFinished -= this.OnPowerUpFinished;
		}

		private void OnPowerUpFinished()
		{
            Singleton<PlayerManager>.Instance.GetOwner().CharacterState.StopCurrentState();
			this.OnContinue();
		}

		#region miscallaneous
		protected override bool SendScreenEnter()
		{
			return false;
		}
		#endregion
	}
}
