/*
 * Runs an enemy's aiming phase from an Animator state. On entry it puts the enemy into its aiming
 * pose and starts a delayed coroutine on the shared CoroutineManager. After timeToAime seconds it
 * picks a random living player as the target and requests the fired state. If no player is alive,
 * it clears the target and calls OnContinue. Leaving the state stops a pending coroutine, so an
 * aborted aim never picks a target later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.FSM
{
	public class AIAim : StateMachineDefaultBehaviour
	{
		private const string FIRSTSHOOT = "FirstShoot";
		private const string PREVIOUSANGLE = "Angle";
		private Animator myBehavior;
		private Enemy playableInstance;
		public float timeToAime;
		Coroutine coroutine;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			myBehavior = animator;
			playableInstance = animator.GetComponent<Enemy>();
			playableInstance.CharacterState.RequestState(ECharacterState.WeaponAiming);
			playableInstance.StartAiming();
			// A stored handle means a timer is already running; this check keeps a second entry
			// from starting a parallel one.
			if (coroutine == null)
			{
				coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(ChooseTarget());
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			if (coroutine != null)
			{
				Singleton<CoroutineManager>.Instance.StopCoroutine(coroutine);
				coroutine = null;
			}
		}

		System.Collections.IEnumerator ChooseTarget()
		{
			yield return new WaitForSeconds(timeToAime);
			PlayableInstance[] targets = Singleton<PlayerManager>.Instance.GetAllAlive().ToArray();
			if (targets.Length > 0)
			{
				// The integer overload of Random.Range excludes its maximum, so with 3 targets the
				// index is 0, 1 or 2.
				playableInstance.target = targets[Random.Range(0, targets.Length)];
				playableInstance.StopAiming();
				playableInstance.CharacterState.RequestState(ECharacterState.WeaponFired);
			}
			else
			{
				JALNERIA.Log("AI" + playableInstance.name + "didn't find any target");
				playableInstance.target = null;
				OnContinue();
			}
		}
	}
}
