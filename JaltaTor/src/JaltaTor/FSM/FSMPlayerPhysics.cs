/*
 * Extends the physics wait with a reset of the enemies-death camera on entry. When physics settles
 * during the battle tutorial, a missed shot or a missed tap can send play back to
 * BATTLE_PLAYERTURN instead of continuing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPlayerPhysics : FSMPhysics
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);

			Singleton<CameraManager>.Instance.ResetEnemiesDeathCameraOrtho();
		}

		public override void Exit()
		{
			if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
			{
				// No hit targets, no first success yet and RollBackOnMiss set replays the turn;
				// passing this check marks the first shot as succeeded.
				if (!Singleton<TutoManager>.Instance.HaveSucceedFirstShot && Singleton<ProjectileManager>.Instance.hitTarget.Count == 0 && Singleton<TutoManager>.Instance.CurrentBattleStep().RollBackOnMiss)
				{
					this.Jump(StateMachineState.BATTLE_PLAYERTURN);
					return;
				}
				Singleton<TutoManager>.Instance.HaveSucceedFirstShot = true;

				// This repeats the check for the tap step, and the first tap is marked succeeded
				// only after both checks pass.
				if (!Singleton<TutoManager>.Instance.HaveSucceedFirstTap && Singleton<ProjectileManager>.Instance.hitTarget.Count == 0 && Singleton<TutoManager>.Instance.CurrentBattleStep().RollBackOnTapMiss)
				{
					this.Jump(StateMachineState.BATTLE_PLAYERTURN);
					return;
				}
				Singleton<TutoManager>.Instance.HaveSucceedFirstTap = true;
			}

			base.Exit();
		}
	}
}
