/*
 * Game panel identifiers: Nothing is 0, and the first block continues implicitly up to
 * BattleLearnToShot at 24.
 */
namespace JaltaTor
{
	public enum EGamePanelID
	{
	    Nothing,
        UIOptions,
		UIThumbnail,
        UILifeBar,
        UIPowerupPanel,
        UIPowerupFireButton,
        UIFatalityTransition,
        UIMetronomeAimingLine,
        UISwingAimingLine,
        UIBattleWin,
        UIBattleLose,
        UIBattleWatchVideo,
        UIShootAccuracy,
        UICoins,
        UIPowerupPrep,
        UIThumbnailPlayers,

        UITap,
        UIEnnemiesIcons,
        UICollectable,
        UIIntro,
        UISplashThem,
        UIFilter,

        UIRunningWheel,
        
        BattleStandard,
        BattleLearnToShot,

        // Tuto
        UITuto = 99,
        /// <summary>
        /// This block is pinned at 99 to 105, so adding members to the first block shifts none of
        /// these values unless that block reaches 99.
        /// </summary>
        UIHandGesture = 100,
        UITapInfo = 101,
        UILevelCurrent = 102,
        UIOpenRewardBox = 103,


        UISkip = 104,

        UIPickUp = 105
    }
}
