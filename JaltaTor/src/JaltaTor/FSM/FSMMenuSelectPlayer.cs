/*
 * Runs the character-select menu state. On entry it hides the region preset, mutes voice audio and
 * hides the keys in the economy panel. The back button and the character-selection request both
 * return to the previous state, and the back button first requests an interstitial. The tutorial
 * is tied to UI events: it is stopped when a character is selected or a popup opens, and restarted
 * when a popup closes or the character index changes.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMMenuSelectPlayer : MenuStateMachinePanel
    {
        private const int SHOP_ID = 4;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            Singleton<BuildingCarouselManager>.Instance.HideCurrentRegionPreset();
            Singleton<SoundManager>.Instance.MuteVoiceAudioSource();
            
            UIEconomy uIPopupCoinAndKey =
                Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIEconomy) as UIEconomy;

            uIPopupCoinAndKey.HideKeys();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton += OnGoToMenu;
            // The same request that enters character selection from the hub leaves it here, so the
            // button toggles between the two states.
            Singleton<UIMenuManager>.Instance.OnCharacterSelectionStateRequested += OnPrevious;
            Singleton<UIMenuManager>.Instance.OnCharacterIndexChanged += RebootTuto;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested += GoToShop;
            Singleton<ProgressionSystem>.Instance.OnCharacterSelected += KillTuto;
            Singleton<UIMenuManager>.Instance.OnShowPopup += KillTuto;
            Singleton<UIMenuManager>.Instance.OnHidePopup += EnableTuto;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton -= OnGoToMenu;
            Singleton<UIMenuManager>.Instance.OnCharacterIndexChanged -= RebootTuto;
            Singleton<UIMenuManager>.Instance.OnCharacterSelectionStateRequested -= OnPrevious;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested -= GoToShop;
            Singleton<ProgressionSystem>.Instance.OnCharacterSelected -= KillTuto;
            Singleton<UIMenuManager>.Instance.OnShowPopup -= KillTuto;
            Singleton<UIMenuManager>.Instance.OnHidePopup -= EnableTuto;
        }

        /// <summary>
        /// Stopping before enabling restarts the tutorial from a clean state after the character
        /// index changes.
        /// </summary>
        private void RebootTuto()
        {
            KillTuto();
            EnableTuto();
        }

        /// <summary>
        /// Records 0 through SetPreviousId before switching to the shop state, after logging the
        /// entry with this screen's name.
        /// </summary>
        private void GoToShop(string sourceButton)
        {
            O7Analytics.ScreenEnterShop(JALNERIA.ScreenName.SelectPlayer.ToString(), sourceButton);
            SetPreviousId(0);
            OnAlternate(SHOP_ID);
        }

        /// <summary>
        /// Requests an interstitial for the move from SelectPlayer to Menu, then returns through
        /// OnPrevious.
        /// </summary>
        private void OnGoToMenu()
        {
            Singleton<JALNERIA>.Instance.ShowInterstitial(JALNERIA.ScreenName.SelectPlayer, JALNERIA.ScreenName.Menu);
            OnPrevious();
        }
    }
}
