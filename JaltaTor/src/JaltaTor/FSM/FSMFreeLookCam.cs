/*
 * Runs the free-look camera: entry shuts down player control, resets the free-look ortho camera
 * and records free-look use for analytics. A coroutine then waits for the camera to recenter,
 * calls AtLeastOneTaunt(false) and hooks the free-look UI event to OnPrevious. The stored
 * coroutine handle stops a second wait from starting and lets exit stop a pending one.
 */
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
	public class FSMFreeLookCam : GameStateMachinePanel
	{
		private Coroutine waitForCameraCoroutine;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			Singleton<PlayerController>.Instance.ShutDown();
			Singleton<CameraManager>.Instance.ResetFreeLookCameraOrtho();

			if (this.waitForCameraCoroutine == null)
				this.waitForCameraCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForCamera());

            Singleton<AnalyticsBattleRecorderManager>.Instance.UseFreeLook();
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			if (this.waitForCameraCoroutine != null)
			{
				Singleton<CoroutineManager>.Instance.StopCoroutine(this.waitForCameraCoroutine);
				this.waitForCameraCoroutine = null;
			}

			base.OnStateExit(animator, animatorStateInfo, layerIndex);			
		}

		public IEnumerator WaitForCamera()
		{
			yield return null;
			yield return new WaitUntil(() => { return Singleton<CameraManager>.Instance.IsRecentered; });

			Singleton<EnemyManager>.Instance.AtLeastOneTaunt(false); 

			// This is hooked only after recentering, so the state ignores the free-look event
			// until then; UnRegisterForEvent removes it.
			Singleton<UIGameManager>.Instance.OnGoToFreeLook += this.OnPrevious;
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

			Singleton<UIGameManager>.Instance.OnGoToFreeLook -= this.OnPrevious;
		}


        #region miscallaneous
        protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}    
}
