/*
 * Tutorial-step asset with menu flags for granting gold, reward boxes or a gift, and for removing
 * a box delay.
 */
using UnityEngine;

namespace JaltaTor
{
	[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/MenuTutoStep", order = 1)]
	public class MenuTutoStep : ScriptableObject
	{
		public bool GiveEnoughGoldToBuild;
		public bool GiveEnoughDelayedRewardBox;
		public bool GiveFreeGiftBox;
		
		public bool RemoveDelayOnDelayedBox;
	}
}
