/*
 * Moves a boss to a terrain spot chosen by its remaining health when the Animator state is
 * entered. If that spot differs from the one stored in the LastPos parameter, it tweens a jump
 * there and requests Jump, then requests Land and continues when the tween completes. Otherwise it
 * continues at once.
 */
using DG.Tweening;
using JaltaTor.Terrain.Ground;
using UnityEngine;

namespace JaltaTor.FSM
{
	public class AIBehavior : StateMachineDefaultBehaviour
	{
		public const string LAST_POS = "LastPos";
		private Enemy playableInstance;
		private DataBoss dataBoss;
		private JumpAroundBehavior jumpBehavior;
		private ProjectileParameters dataWeapon;
		private Transform enemyPos;


		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			playableInstance = animator.GetComponent<Enemy>();
			dataBoss = playableInstance.CharacterData as DataBoss;
			jumpBehavior = dataBoss.PreShootBehavior as JumpAroundBehavior;
			enemyPos = playableInstance.transform;

			// Health is cut into equal bands, one per spot. With 4 spots and 100 max HP each band
			// is 25, so 100 HP gives spot 4 - 4 = 0 and 30 HP gives 4 - ceil(1.2) = 2.
			int spot = Singleton<TerrainGround>.Instance.TerrainSpots.GetEnemySpotsNumber - Mathf.CeilToInt(playableInstance.Health.CurrentHp / ((float)playableInstance.Health.MaxHp / (float)Singleton<TerrainGround>.Instance.TerrainSpots.GetEnemySpotsNumber));

			if (spot != _anim.GetInteger(LAST_POS))
			{
				// The spot is stored before jumping, so re-entering at the same health continues
				// instead of jumping again.
				_anim.SetInteger(LAST_POS, spot);
				enemyPos.DOJump((Vector2)Singleton<TerrainGround>.Instance.TerrainSpots.GetEnemySpot(spot), jumpBehavior.Strength, 1, jumpBehavior.Speed).SetEase(Ease.Linear).OnComplete(() => OnJumpComplete());

				playableInstance.CharacterState.RequestState(ECharacterState.Jump);
			}
			else
			{
				OnContinue();
			}
		}

		private void OnJumpComplete()
		{
			playableInstance.CharacterState.RequestState(ECharacterState.Land);
			OnContinue();
		}
	}
}
