/*
 * Plays the players' hit reaction once the camera has recentered. The state continues when
 * PlayerManager reports all animated players ready, or at once when a touch skips the animation.
 */
using System.Collections;
using JaltaTor.Players;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMHitPlayersReaction : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			// Assigning null drops any ready handler left over from earlier, before WaitForCamera
			// adds OnContinue.
			Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = null;
			Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });
			// OnContinue is hooked before ReactToAHit, so a ready signal raised inside that call
			// still reaches it.
			Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady += this.OnContinue;
			Singleton<PlayerManager>.Instance.ReactToAHit();

			Singleton<InputManager>.Instance.OnTouchBegin += this.Skip;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<InputManager>.Instance.OnTouchBegin -= this.Skip;
			Singleton<PlayerManager>.Instance.AllAnimatedPlayersReady = null;
		}

		public void Skip(Vector2 vector2)
		{
			Singleton<PlayerManager>.Instance.SkipAnimation();

			OnContinue();
		}

		#region miscallaneous

		protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}
}
