/*
 * Shuts down player input, asks PlayerController to carry out the pending fire, and continues when
 * PlayerController raises OnFireDone.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
	public class FSMPlayerFirePending : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			Singleton<PlayerController>.Instance.ShutDown();			
			Singleton<PlayerController>.Instance.FirePending();
		}

		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();

			// OnContinue is hooked directly, so the state advances as soon as the fire is reported
			// done; UnRegisterForEvent removes it.
			Singleton<PlayerController>.Instance.OnFireDone += this.OnContinue;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<PlayerController>.Instance.OnFireDone -= this.OnContinue;
		}

		#region miscallaneous
		protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}
}
