/*
 * Plays the raccoons' taunt reaction once the camera has recentered. The state continues when
 * EnemyManager reports all animated raccoons ready, or at once when a touch skips the animation.
 */
using System.Collections;
using JaltaTor.Enemies;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMRaccoonsReaction : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

            // The ready event is cleared here and again on unregister, so while taunts play only
            // the handler added in WaitForCamera is hooked.
            Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady = null;            
            Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());            
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });            

			// OnContinue is hooked before AtLeastOneTaunt(true), so a ready signal raised inside
			// that call is not missed; FSMFreeLookCam calls the same method with false.
			Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady += this.OnContinue;
			Singleton<EnemyManager>.Instance.AtLeastOneTaunt(true); 
            Singleton<InputManager>.Instance.OnTouchBegin += this.Skip;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<InputManager>.Instance.OnTouchBegin -= this.Skip;
            Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady = null;
		}

		public void Skip(Vector2 vector2)
		{
			Singleton<EnemyManager>.Instance.SkipAnimation();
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
