/*
 * Tutorial-step asset with flags for disabling or removing the win and pause panel buttons, plus
 * the animator and flow that drive this battle UI step.
 */
using UnityEngine;

namespace JaltaTor
{
	[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/BattleUITutoStep", order = 1)]
	public class BattleUITutoStep : ScriptableObject
	{
		[Header("UI - Win Panel")]
		public bool DisableBuildBtn;
		public bool DisableBoxBtn;
		public bool DisableGoBtn;
		
		public bool RemoveBuildBtn;
		public bool RemoveBoxBtn;
		public bool RemoveGoBtn;
		
		[Header("UI - Pause & Win Panel")]
		public bool DisableCloseBtn;
		public bool RemoveCloseBtn;

		
		public RuntimeAnimatorController _animatorController;
		/// <summary>
		/// TutoData.IsBattleUIStepValid needs both this controller and a flow with at least one
		/// gate.
		/// </summary>
		public GamePanelParameters _flow;
	}
}
