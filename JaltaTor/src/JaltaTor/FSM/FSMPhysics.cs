/*
 * Waits until PhysicObjectsManager reports every physical object asleep, then calls Exit. By
 * default Exit continues, and subclasses override it to choose another route. The stored coroutine
 * handle stops a second wait from starting on re-entry and is stopped and cleared on exit.
 */
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
	public class WaitForPhysicalObjects : CustomYieldInstruction
	{
		/// <summary>
		/// Unity polls keepWaiting each frame, and the wait ends on the first frame
		/// AreAllPhysicalObjectsASleep returns true.
		/// </summary>
		public override bool keepWaiting { get { return !Singleton<JaltaTor.Physics.PhysicObjectsManager>.Instance.AreAllPhysicalObjectsASleep(); } }
	}


	public class FSMPhysics : GameStateMachinePanel
	{
		private Coroutine waitForStuffCoroutine;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);
			if (this.waitForStuffCoroutine == null)
				waitForStuffCoroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(this.WaitForStuff());
		}

		public IEnumerator WaitForStuff()
		{
			// The one-frame delay means the sleep check never runs on the entry frame itself.
			yield return null;
			yield return new WaitForPhysicalObjects();
			Exit();
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			if (this.waitForStuffCoroutine != null)
			{
				Singleton<CoroutineManager>.Instance.StopCoroutine(this.waitForStuffCoroutine);
				this.waitForStuffCoroutine = null;
			}
		}

		#region miscallaneous

		public virtual void Exit()
		{
			this.OnContinue();
		}

		protected override bool SendScreenEnter()
		{
			return false;
		}

		#endregion
	}
}
