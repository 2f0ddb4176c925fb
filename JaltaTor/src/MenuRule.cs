/*
 * Tutorial asset of menu toggles for build gold, delayed-box timing and count, and a free gift
 * box.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/MenuRules", order = 1)]
public class MenuRule : ScriptableObject
{
    public bool GiveEnoughGoldToBuild;
    public bool RemoveDelayOnDelayedBox;
    public bool GiveEnoughDelayedRewardBox;

    public bool GiveFreeGiftBox;
}
