/*
 * Waits one frame, then waits until CameraManager reports the camera recentered, then continues;
 * no raccoon animation is started here.
 */
using System.Collections;
using JaltaTor.Enemies;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMHitRaccoonReaction : GameStateMachinePanel
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			// Clears any handler left on the raccoons-ready event before this state runs.
			Singleton<EnemyManager>.Instance.AllAnimatedRaccoonsReady = null;
			Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });
			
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
