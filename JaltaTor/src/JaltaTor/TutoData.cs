/*
 * Tutorial asset holding four ordered step lists, where each entry pairs a step asset with
 * completion-event flags. TutoManager walks each list by index. The validity checks let it ask
 * whether the step at an index exists and is complete enough to use, without throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/TutoData", order = 1)]
	public class TutoData : ScriptableObject
	{
		[SerializeField]
		public List<BattleStep> BattleSteps;

		[SerializeField]
		public List<BattleUIStep> BattleUISteps;
		
		[SerializeField]
		public List<MenuStep> MenuSteps;
		
		[SerializeField]
		public List<MenuUIStep> MenuUISteps;


		
		/// <summary>
		/// A UI step is only valid if it has an asset, an animator controller and a flow with at
		/// least one gate. For example, index 2 in a two-entry list fails the Count test before any
		/// element is read.
		/// </summary>
		public bool IsBattleUIStepValid(int currentBattleTutoStep)
		{
			return (BattleUISteps != null &&
					BattleUISteps.Count > currentBattleTutoStep &&
					BattleUISteps[currentBattleTutoStep].btsUI != null &&
					BattleUISteps[currentBattleTutoStep].btsUI._animatorController != null &&
						BattleUISteps[currentBattleTutoStep].btsUI._flow != null &&
						BattleUISteps[currentBattleTutoStep].btsUI._flow.AllGates != null &&
						BattleUISteps[currentBattleTutoStep].btsUI._flow.AllGates.Count > 0);
		}
		
		public bool IsMenuUIStepValid(int currentMenuTutoStep)
		{
			return (MenuUISteps != null &&
					MenuUISteps.Count > currentMenuTutoStep &&
					MenuUISteps[currentMenuTutoStep].mtsUI != null &&
					MenuUISteps[currentMenuTutoStep].mtsUI._animatorController != null &&
						MenuUISteps[currentMenuTutoStep].mtsUI._flow != null &&
						MenuUISteps[currentMenuTutoStep].mtsUI._flow.AllGates != null &&
						MenuUISteps[currentMenuTutoStep].mtsUI._flow.AllGates.Count > 0);
		}


		/// <summary>
		/// Gameplay steps only need their rule asset; there are no animator or flow requirements.
		/// </summary>
		public bool IsBattleStepValid(int currentBattleTutoStep)
		{
			return (BattleSteps != null &&
					BattleSteps.Count > currentBattleTutoStep &&
					BattleSteps[currentBattleTutoStep].bts != null);
		}

		public bool IsMenuStepValid(int currentMenuTutoStep)
		{
			return (MenuSteps != null &&
					MenuSteps.Count > currentMenuTutoStep &&
					MenuSteps[currentMenuTutoStep].mts != null);
		}
	}

	/// <summary>
	/// TutoManager.Split breaks CompletionEvent into single flags and subscribes to one progression
	/// event per flag. Whichever of those events fires first advances the step.
	/// </summary>
	[System.Serializable]
	public class BattleStep
	{
		[SerializeField]
		public TutoGameplayRule bts;
		[SerializeField]
		public TutoCompletionEvent CompletionEvent;
	}

	[System.Serializable]
	public class MenuStep
	{
		[SerializeField]
		public MenuRule mts;
		[SerializeField]
		public TutoCompletionEvent CompletionEvent;
	}

	[System.Serializable]
	public class BattleUIStep
	{
		[SerializeField]
		public BattleUITutoStep btsUI;
		[SerializeField]
		public TutoCompletionEvent CompletionEvent;
	}

	[System.Serializable]
	public class MenuUIStep
	{
		[SerializeField]
		public MenuUITutoStep mtsUI;
		[SerializeField]
		public TutoCompletionEvent CompletionEvent;
	}
}
