/*
 * Plays the players' miss reaction after the camera recenters. The state continues when
 * PlayerManager reports all animated players ready, or at once when a touch skips the animation.
 */
using System.Collections;
using JaltaTor.Players;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPlayersReaction : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });

			// Assigned with =, so this replaces any earlier ready handler. It is set before
			// ReactToAMiss, so a ready signal raised inside that call still reaches OnContinue.
			Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = this.OnContinue;
			Singleton<PlayerManager>.Instance.ReactToAMiss();
            Singleton<InputManager>.Instance.OnTouchBegin += this.Skip;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<InputManager>.Instance.OnTouchBegin -= this.Skip;
			// Cleared so the ready callback cannot call OnContinue after this state has
			// unregistered.
			Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = null;
		}

		public void Skip(Vector2 vector2)
		{
			Singleton<PlayerManager>.Instance.SkipAnimation();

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
