using System.Collections.Generic;
using UnityEngine;
using JaltaTor.Terrain.Ground;

namespace JaltaTor.FSM
{
	/// <summary>
	/// Raccoon behavior base class for the attack state.
	/// </summary>
	public class AIShoot : StateMachineDefaultBehaviour
	{
		private const string FIRSTSHOOT = "FirstShoot";
		private const string PREVIOUSANGLE = "Angle";
		public const string NUMBEROFSHOOT = "NumberOfShoot";
		private List<ActionBrain> actions = new List<ActionBrain>();
		private int actionIndex;
		private const float DEFAULT_RACCOON_STRENGTH = 1f;
		private Enemy playableInstance;
		private DataEnemy data;
		private ProjectileParameters dataWeapon;
		private Transform projectileOrigin;



		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			playableInstance = animator.GetComponent<Enemy>();
			// Weapon use ends this state; the handler is removed on exit so a later shot does not
			// advance a state that is no longer active.
			playableInstance.OnWeaponUsed += OnContinue;
			dataWeapon = playableInstance.CharacterData.DataWeapon;
			data = (playableInstance.CharacterData as DataEnemy);
			projectileOrigin = playableInstance.ProjectileOrigin;

			// Assumes AIAim left a target; a null target here throws.
			AimOnTarget(playableInstance.target.HeadCollider.position, DEFAULT_RACCOON_STRENGTH);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			playableInstance.OnWeaponUsed -= OnContinue;
		}



		/// <summary>
		/// Calculate the necessary strength and angle to shoot in the direction of a target.
		/// </summary>
		/// <param name="target">the position of the target.</param>
		/// <param name="_force">the base strength.</param>
		protected void AimOnTarget(Vector3 target, float _force)
		{
			Vector3 vel_vec_1;
			Vector3 vel_vec_2;

			float force = dataWeapon.ShotPower * dataWeapon.ProjectileSpeedMultiplier;
			float result_angle = 0;

			if(playableInstance.Brain is RandomizedDataBrain) {
				RandomizedDataBrain data = playableInstance.Brain as RandomizedDataBrain;

				//if the function can't find two viable solution for the given force and target, 
				//the angle merely set to 0.
				if(TrajectoryComputer.solve_ballistic_arc(projectileOrigin.position, _force * dataWeapon.ShotPower * dataWeapon.ProjectileSpeedMultiplier, target, (Mathf.Pow(force, 2)) / (2 * dataWeapon.ShotPower), out vel_vec_1, out vel_vec_2) > 0)
				{
					result_angle = Mathf.Atan2(vel_vec_1.y, vel_vec_1.x) * Mathf.Rad2Deg;
				}
				// Adding the precision.
				if(_anim.GetBool(FIRSTSHOOT)) {
					_anim.SetBool(FIRSTSHOOT, false);
					float distance = Random.Range(0, 100 - Mathf.Clamp(data.firstShotAccuracy * Singleton<ProgressionSystem>.Instance.GetFirstShootAccuracy(), 0, 100));
					// Random.Range(-1, 1) on ints yields -1 or 0, and Mathf.Sign(0) is 1, so both
					// directions are equally likely.
					result_angle = result_angle + Mathf.Sign(Random.Range(-1, 1)) * Mathf.Clamp(data.firstShotImprecision + Singleton<ProgressionSystem>.Instance.GetFirstShootImprecision(), 0, 100) * (distance / 100);
				} else {
					// Later shots start from the previous angle and move toward the solved angle
					// by a random correction percentage; stepping by at least the imprecision
					// means a small error can overshoot the solution.
					float lastAngle = result_angle - _anim.GetFloat(PREVIOUSANGLE);
					float correction = Random.Range(data.minCorrectionPercentage + Singleton<ProgressionSystem>.Instance.GetCorrectionPercentageMin(), data.maxCorrectionPercentage + Singleton<ProgressionSystem>.Instance.GetCorrectionPercentageMax());
					result_angle = _anim.GetFloat(PREVIOUSANGLE) + Mathf.Sign(lastAngle) * Mathf.Max(Mathf.Abs(lastAngle), Mathf.Clamp(data.imprecision + Singleton<ProgressionSystem>.Instance.GetImprecision(), 0, 100)) * (correction / 100);
				}
					
			} else if(playableInstance.Brain is PredefinedDataBrain) {
				PredefinedDataBrain data = playableInstance.Brain as PredefinedDataBrain;
				Check.IsTrue(data.actions.Count > 0, "AI with predefined actions and no actions");
				// The script is copied once so OnlyOnce removals do not alter the shared brain
				// data.
				if(actions.Count == 0) {
					actions = new List<ActionBrain>(data.actions);
				}
				// Wraps the counter at the script's length, as AITap reads it.
				if(_anim.GetInteger(NUMBEROFSHOOT) >= actions.Count) {
					_anim.SetInteger(NUMBEROFSHOOT, 0);
				}
				// The script keeps its own position, so an OnlyOnce removal does not skip the next
				// action nor change the counter AITap reads.
				if(actionIndex >= actions.Count) {
					actionIndex = 0;
				}
				switch (actions[actionIndex].Hit) {
				case HITZONE.BODY:
					//To prevent from animation starting shooting before the spawn initialisation
					if(Singleton<PlayerManager>.Instance.GetOwner().BodyCollider == null) {
						target = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.position;
					} else {
						target = Singleton<PlayerManager>.Instance.GetOwner().BodyCollider.position;
					}
					break;
				case HITZONE.HEAD:
					target = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.position;
					break;
				case HITZONE.MISSED:
					Vector3 missedTarget = (Vector3)Singleton<TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(0);
					missedTarget.y += actions[actionIndex].yOffsetInCaseOfAMissed;
					missedTarget.x += actions[actionIndex].xOffsetInCaseOfAMissed;
					target = missedTarget;
					break;
				}
				// OnlyOnce actions are removed after use, but the last remaining action is always
				// kept so the list never goes empty.
				if(actions[actionIndex].OnlyOnce && actions.Count > 1) {
					actions.RemoveAt(actionIndex);
				} else {
					actionIndex++;
				}

				//if the function can't find two viable solution for the given force and target, 
				//the angle merely set to 0.
				if(TrajectoryComputer.solve_ballistic_arc(projectileOrigin.position, _force * dataWeapon.ShotPower * dataWeapon.ProjectileSpeedMultiplier, target, (Mathf.Pow(force, 2)) / (2 * dataWeapon.ShotPower), out vel_vec_1, out vel_vec_2) > 0)
				{
					result_angle = Mathf.Atan2(vel_vec_1.y, vel_vec_1.x) * Mathf.Rad2Deg;
				}

			}
			// The counter grows for both brain types; AITap reads it to decide when to tap.
			_anim.SetInteger(NUMBEROFSHOOT, _anim.GetInteger(NUMBEROFSHOOT) + 1);
			// Stored so the next randomized shot can correct from this angle.
			_anim.SetFloat(PREVIOUSANGLE, result_angle);
			playableInstance.UpdateCharacter(-result_angle);
			playableInstance.Fire(_force, result_angle);
		}
	}
}
