/*
 * Handles the flight of the player's projectiles. Entry continues at once if there are none;
 * otherwise it increments ConsecutiveTap and turns living enemies to look at the first projectile.
 * In the tap tutorial it also spawns a trigger marker and waits for the projectile to reach it.
 * Touches, when the step allows tapping, call OnInteract. OnInteract resets ConsecutiveTap, shakes
 * the camera for explode taps, calls Interact on every projectile and retargets enemy looks. The
 * state continues when ProjectileManager reports the expected projectiles empty, and exit flips
 * enemies back, stops their looks, hides the tap popup and destroys the marker.
 */
using System.Collections.Generic;
using JaltaTor.Enemies;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.FSM
{
	public class FSMPlayerProjectile : GameStateMachinePanel
	{
		/// <summary>
		/// This decides both the touch subscription and its removal, so it must keep the same value
		/// between RegisterForEvent and UnRegisterForEvent.
		/// </summary>
		private bool canTap = true;
		private bool learnToTap;
		private bool adviceToTap;

		/// <summary>
		/// The tutorial trigger marker is created on entry and destroyed on exit, or earlier in
		/// OnInteract when the advice branch applies.
		/// </summary>
		private GameObject tap;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, animatorStateInfo, layerIndex);
			// With nothing in flight the state is skipped; refProjectiles[0] below would otherwise
			// be out of range.
			if (Singleton<ProjectileManager>.Instance.refProjectiles.Count == 0)
			{
				this.OnContinue();
				return;
			}
            // The counter is incremented once per entry that has projectiles and set back to 0 by
            // OnInteract, so it tallies entries since the last tap.
            Singleton<GameManager>.Instance.BattleState.ConsecutiveTap++;
			foreach (Enemy e in Singleton<EnemyManager>.Instance.GetAllAlive())
				e.CharacterState.StartLook(Singleton<ProjectileManager>.Instance.refProjectiles[0].transform, e.HeadLocator);

			learnToTap = false;
			adviceToTap = false;
			if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
			{
				learnToTap = Singleton<TutoManager>.Instance.CurrentBattleStep().LearnToTap;
				if (learnToTap && !Singleton<TutoManager>.Instance.HaveSucceedFirstTap)
				{
					// The marker is placed at the step's TriggerPosition. OnTapRequested is hooked
					// only here, but exit removes it every time; removing an absent handler has no
					// effect.
					tap = Object.Instantiate(Singleton<DataManager>.Instance.MemoryData.GetTriggerTap(), (Vector3)Singleton<TutoManager>.Instance.CurrentBattleStep().TriggerPosition, Quaternion.identity);
					Singleton<ProjectileManager>.Instance.OnTapRequested += this.OnProjectileInZone;
				}
			}


            Singleton<AnalyticsBattleRecorderManager>.Instance.NewTurn();
		}
        
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			foreach (Enemy e in Singleton<EnemyManager>.Instance.GetAllAlive())
			{
				e.FlipModel(-1);
				e.CharacterState.StopLook();
			}

			Singleton<AimingManager>.Instance.DisplayPreviousShot(false);

			if (learnToTap || adviceToTap)
			{
				Singleton<UIGameManager>.Instance.OnTapInputRequested = null;
				Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UITapInfo);
			}

			Singleton<ProjectileManager>.Instance.OnTapRequested -= this.OnProjectileInZone;

			if (tap != null)
				Object.Destroy(tap);
		}

		protected override void RegisterForEvent()
		{
			base.RegisterForEvent();

			Singleton<ProjectileManager>.Instance.OnExpectedProjectileEmpty += OnExpectedProjectileEmpty;
            // Tapping is allowed by default outside the battle tutorial; inside it, the current
            // step's CanTap decides.
            canTap = true;
		    if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
		    {
	            canTap = Singleton<TutoManager>.Instance.CurrentBattleStep().CanTap;

		    }
            if (canTap)
            {
                Singleton<InputManager>.Instance.OnTouchBegin += this.OnInteract;
            }
		}

		protected override void UnRegisterForEvent()
		{
			base.UnRegisterForEvent();

            if(canTap)
            {
			    Singleton<InputManager>.Instance.OnTouchBegin -= this.OnInteract;
            }
			Singleton<ProjectileManager>.Instance.OnExpectedProjectileEmpty -= OnExpectedProjectileEmpty;
		}

		private void OnProjectileInZone()
		{
			// The handler unhooks itself first, so the popup is shown at most once per entry.
			Singleton<ProjectileManager>.Instance.OnTapRequested -= OnProjectileInZone;
			if (Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UITapInfo) != null)
			{
				Singleton<UIGameManager>.Instance.OnTapInputRequested += this.OnTap;
				Singleton<UIGameManager>.Instance.ShowAsPopup(EGamePanelID.UITapInfo);
			}
		}

		private void OnTap()
		{
			UIPanel ui = Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UITapInfo);
			// The flag is set before OnInteract, so OnInteract's guard (learnToTap with no first
			// tap) lets this tap through.
			Singleton<TutoManager>.Instance.HaveSucceedFirstTap = true;
			if (ui != null)
			{
				Singleton<UIGameManager>.Instance.OnTapInputRequested -= this.OnTap;
				this.OnInteract(Vector2.zero);
				Singleton<UIGameManager>.Instance.HidePanel(EGamePanelID.UITapInfo);
			}
		}

		private void OnInteract(Vector2 vector2)
		{
		    Singleton<GameManager>.Instance.BattleState.ConsecutiveTap = 0;
			if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() && Singleton<TutoManager>.Instance.IsBtsValid())
			{
				// While learning to tap, direct touches are ignored until the popup tap sets
				// HaveSucceedFirstTap, although ConsecutiveTap is still reset above.
				if (learnToTap && !Singleton<TutoManager>.Instance.HaveSucceedFirstTap)
				{
					return;
				}

				if (adviceToTap && Singleton<TutoManager>.Instance.HaveSucceedFirstTap && tap)
				{
					Object.Destroy(tap);
				}
			}

			List<Projectile> referenceList = Singleton<ProjectileManager>.Instance.refProjectiles;
			// Only an explode tap shakes the camera. For example, SplashRadius 2 with
			// SplashRadiusFactor 1.5 passes 3 as ShakeCamera's second argument.
			if (referenceList.Count > 0 && referenceList[0].TapAbilityData != null && referenceList[0].TapAbilityData is ExplodeTapAbilityData)
			{
				float radius = referenceList[0].SplashRadius;
				radius *= ((ExplodeTapAbilityData)referenceList[0].TapAbilityData).SplashRadiusFactor;
				Singleton<CameraManager>.Instance.ShakeCamera(.15f, radius, .6f);
			}

			// Iterating backwards keeps the indexes valid if Interact removes entries from
			// refProjectiles.
			for (int i = referenceList.Count - 1; i >= 0; --i)
			{				
				referenceList[i].Interact();
			}

			// Enemies not yet hit follow the new first projectile, if any remain after Interact.
			foreach (Enemy e in Singleton<EnemyManager>.Instance.GetAllAlive())
			{
				if (!Singleton<ProjectileManager>.Instance.hitTarget.Contains(e))
				{
					if (Singleton<ProjectileManager>.Instance.refProjectiles.Count > 0)
						e.CharacterState.StartLook(Singleton<ProjectileManager>.Instance.refProjectiles[0].transform, e.HeadLocator);
				}
			}
            
            Singleton<AnalyticsBattleRecorderManager>.Instance.TapUsed();
		}
        
        /// <summary>
        /// Stops every living enemy's look before continuing; OnStateExit stops them again and
        /// flips them.
        /// </summary>
        public void OnExpectedProjectileEmpty()
		{			
			foreach (Enemy e in Singleton<EnemyManager>.Instance.GetAllAlive())
				e.CharacterState.StopLook();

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
