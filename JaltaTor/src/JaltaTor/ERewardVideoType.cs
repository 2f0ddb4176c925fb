/*
 * Seven reward-video contexts, implicitly numbered 0 to 6 in declaration order.
 */
namespace JaltaTor
{
    public enum ERewardVideoType
    {
        ContinueBattle,
        VictoryOpenGiftBox,
        SpinningWheel,
        FreeChest,
        BoxOpenDelayed,
        BuildingUpgrade,
        CompletedMission
    }
}
