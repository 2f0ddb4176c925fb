/*
 * Names each UI sound clip as its own editor-assigned field on an asset. Callers read these fields
 * directly, for example through SoundManager.UISfx, and play them on the UI or effect sources. No
 * field has a fallback, so an unassigned clip stays null.
 */
using UnityEngine;


namespace JaltaTor
{
    [CreateAssetMenu(fileName = "UISfx", menuName = "Data/Sound/UISfx", order = 0)]
    public class UISfx : ScriptableObject
    {
        public AudioClip UISuccessPurple;
        public AudioClip UISuccessGreen;
        public AudioClip UIFatalitySfx;
        public AudioClip UILooseSfx;
        public AudioClip CharacterSelectionButton;
        public AudioClip UIMenuOpenChest;
        public AudioClip UIMenuSelectEnvironment;
        public AudioClip UIButtonOpen;
        public AudioClip UIButtonClose;
        public AudioClip UIMenuSlideRight;
        public AudioClip UIUnlockNewCharacter;
        public AudioClip UIUseCoins;
        public AudioClip UIUseCoinsFail;
        public AudioClip UIProjectileAimingLoop;
        public AudioClip UIBattleIntro;
        public AudioClip UIBattleZoomIn;
        public AudioClip UIBattleZoomOut;
        public AudioClip UILevelCompletePanel;
        public AudioClip UICageUnlock;
        public AudioClip UIRewardBoxFall;
        public AudioClip UIRewardBoxOpen;
        public AudioClip UIRewardBoxSpit;
        public AudioClip UIRepairHouse;
    }
}
