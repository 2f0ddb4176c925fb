/*
 * Menu panel identifiers with explicit values from 0 to 39, so reordering members leaves their
 * stored numbers unchanged.
 */
namespace JaltaTor
{
    public enum EMenuPanelID
    {
        /// <summary>
        /// Leading zeros, as in 00, 01 and 07, are plain decimal, because C# has no octal literals.
        /// </summary>
        Nothing = 00,
        UIRewardBox = 01,
        UICarousel = 2,
        /// <summary>
        /// Values 3, 8, 9, 10 and 13 are unassigned, so casting one of them yields an unnamed
        /// value.
        /// </summary>
        UICharacterSelected = 4,
        UIDailyTask = 5,
        UIShop = 6,
        UIBuilder = 07,
        UIEconomy = 11,
        UIGOButtonPanel = 12,
        UICrossSell = 14,
        UIRaccoonBoxes = 15,
        UIRegionSwitch = 16,
        UIRegionInfo = 17,
        UISoakBox = 18,
        UIEconomyNoShopBtn = 19,
        UIBackgroundMenu = 20,
        UILockedBackground = 21,
        UIMenuChestBtn = 22,
        UITuto = 23,
        UIRunningWheel = 24,
        UIMenuShopBtn = 25,
        UIMenuGameSettingsBtn = 26,
        UIMenuBuilderBtn = 27,
        UIMenuProgression = 28,
        UIOpenRewardBox = 29,
        UIBackgroundMenuCharacter = 30,
        UIConfirmPurchase = 31,
        UINotEnoughMoney = 32,
        UILastRegion = 33,
        UIWelcome = 34,
        UITutoBackGround = 35,
        UIPopupCoinAndKey = 36,
        UIPopupLink = 37,
        UIHalfTutoHide = 38,
        UIConfirmationExitGame = 39,
    }
}
