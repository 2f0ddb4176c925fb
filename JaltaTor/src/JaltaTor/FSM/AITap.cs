/*
 * Decides in an Animator state whether an enemy taps the projectile in flight. With no projectile
 * airborne or no Tap data it continues at once. Otherwise, every NextTap shots (an interval
 * re-rolled from Tap.Frequency each time it fires) it schedules a coroutine that calls Interact on
 * the first projectile after a delay and then continues.
 */
using System.Collections;
using UnityEngine;

namespace JaltaTor.FSM
{
	public class AITap : StateMachineDefaultBehaviour
	{
		private const string NEXTTAP = "NextTap";
		private const string NUMBEROFSHOOT = "NumberOfShoot";

		Enemy enemyInstance;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			if(enemyInstance == null) {
				enemyInstance = _anim.GetComponent<PlayableInstance>() as Enemy;
			}
			//Si un projectile n'est pas en l'air, on va pas Tap.
			if (Singleton<ProjectileManager>.Instance.refProjectiles.Count == 0) {
				OnContinue();
				return;
			}

			if (enemyInstance.Tap != null)
			{
				// Zero means no interval has been rolled yet, and NextTap has to be set before the
				// modulo below uses it as the divisor.
				if (_anim.GetInteger(NEXTTAP) == 0)
				{
					_anim.SetInteger(NEXTTAP, enemyInstance.Tap.Frequency.RandomValue);
				}
				// With NextTap 3, shot counts 3, 6 and so on trigger a tap; the others continue
				// without one.
				if (_anim.GetInteger(NUMBEROFSHOOT) % _anim.GetInteger(NEXTTAP) == 0)
				{
					_anim.SetInteger(NEXTTAP, enemyInstance.Tap.Frequency.RandomValue);

					float distance = Vector2.Distance(Singleton<PlayerManager>.Instance.GetAllAlive()[0].transform.position, enemyInstance.transform.position);
					float speedProjectile = Singleton<ProjectileManager>.Instance.refProjectiles[0].GetComponent<Rigidbody2D>().velocity.magnitude;
					// Distance over speed is roughly the projectile's travel time. For example, 10
					// units at 5 units per second gives 2 seconds, which DistanceCheck's random
					// value then scales into the wait.
					float percentage = distance / speedProjectile;
					Singleton<CoroutineManager>.Instance.StartCoroutine(Tap((percentage * enemyInstance.Tap.DistanceCheck.RandomValue)));
					return;
				}
				OnContinue();
			}
			else
			{
				OnContinue();
			}
		}

		IEnumerator Tap(float duration)
		{
			yield return new WaitForSeconds(duration);
			// The projectile may have landed during the wait, so the list is checked again before
			// touching index 0.
			if (Singleton<ProjectileManager>.Instance.refProjectiles.Count > 0) {
				Singleton<ProjectileManager>.Instance.refProjectiles[0].Interact();
			}
			OnContinue();
		}
	}
}
