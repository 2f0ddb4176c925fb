/*
 * Tutorial-step asset telling the menu UI which buttons to disable, focus or remove during a step.
 * It also carries the animator controller and flow used for that step's gates.
 */
using UnityEngine;

namespace JaltaTor
{
	[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/MenuUITutoStep", order = 1)]
	public class MenuUITutoStep : ScriptableObject
	{
		[Header("UI")]
		public bool DisableGoBtn;
		public bool DisableBuilderBtn;
		

		[Header("UI - BUILDER")]
		public bool FocusOnCageProgression;
		public bool FocusOnHouseProgression;
		
		public bool RemoveCageProgression;
		
		public bool FocusOnCloseBtn;

		[Header("UI - REWARD_BOX")]
		public bool RemoveFreeBox;
		
		public bool FocusOnCloseBtnReward;
		
		public bool FocusOnBtnOpenReward;

		public bool RemovePriceBtnReward;

		[Header("UI - SHOP")]
		public bool FocusOnShopBtn;
		public bool FocusOnFreeOffer;
		
		public RuntimeAnimatorController _animatorController;
		/// <summary>
		/// TutoData.IsMenuUIStepValid requires this flow to list at least one gate.
		/// </summary>
		public MenuPanelParameters _flow;
	}
}
