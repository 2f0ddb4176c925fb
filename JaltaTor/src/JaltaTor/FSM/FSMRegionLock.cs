/*
 * Runs the state shown when the carousel stops on a region the player has not unlocked. The
 * character is hidden while the state is active and shown again on exit. Swipes always move the
 * region switch here, because the touch handlers are subscribed unconditionally. When the carousel
 * reaches an unlocked region, or the player buys this one, the region is selected, the character
 * is restored and the state returns through OnPrevious. LastRegion continues forward, and the shop
 * records 1 through SetPreviousId before opening.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMRegionLock : MenuStateMachinePanel
    {
        private const int GAMESHOP_ID = 4;
        private Vector2 _startPos;
        private const float sensitivity = 0.1f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            Singleton<CurrentCharacterMenu>.Instance.Hide();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            Singleton<CurrentCharacterMenu>.Instance.Show();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<InputManager>.Instance.OnTouchBegin += OnTouchBegin;
            Singleton<InputManager>.Instance.OnTouchEnd += OnTouchEnd;
            Singleton<UIMenuManager>.Instance.OnLastRequested += LastRegion;
            Singleton<UIMenuManager>.Instance.OnGoLeft += GoLeft;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested += GoToShop;
            Singleton<UIMenuManager>.Instance.OnRegionUnlocked += Unlockregion;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged += ChangeRegion;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<InputManager>.Instance.OnTouchBegin -= OnTouchBegin;
            Singleton<InputManager>.Instance.OnTouchEnd -= OnTouchEnd;
            Singleton<UIMenuManager>.Instance.OnLastRequested -= LastRegion;
            Singleton<UIMenuManager>.Instance.OnGoLeft -= GoLeft;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested -= GoToShop;
            Singleton<UIMenuManager>.Instance.OnRegionUnlocked -= Unlockregion;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged -= ChangeRegion;
        }

        /// <summary>
        /// Moving onto another locked region only plays the sounds and keeps this state.
        /// </summary>
        private void ChangeRegion(int wantedRegionIndex)
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);

            Singleton<SoundManager>.Instance.PlayUISound(
                Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);
            if (Singleton<ProgressionSystem>.Instance.IsRegionUnlocked(wantedRegionIndex))
            {
                Singleton<ProgressionSystem>.Instance.SetSelectedRegion(wantedRegionIndex);
                Singleton<CurrentCharacterMenu>.Instance.Show();
                Singleton<CurrentCharacterMenu>.Instance.HubShift(false);
                OnPrevious();
            }
        }

        /// <summary>
        /// BuyRegion's result gates the change: when it returns false nothing else happens and the
        /// state stays locked. Here OnPrevious runs before the region is selected, the reverse of
        /// the order in ChangeRegion.
        /// </summary>
        private void Unlockregion(int wantedRegion)
        {
            if (Singleton<ProgressionSystem>.Instance.BuyRegion(wantedRegion))
            {
                OnPrevious();
                Singleton<ProgressionSystem>.Instance.SetSelectedRegion(wantedRegion);
                Singleton<CurrentCharacterMenu>.Instance.Show();
                Singleton<CurrentCharacterMenu>.Instance.HubShift(false);
            }
        }

        public void OnTouchBegin(Vector2 startPos)
        {
            _startPos = startPos;
        }

        /// <summary>
        /// Same swipe rule as the level-select state: a delta below -0.1 goes right, above 0.1 goes
        /// left, and anything in between is ignored.
        /// </summary>
        public void OnTouchEnd(Vector2 endPos)
        {
            UIRegionSwitch region =
                Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRegionSwitch) as UIRegionSwitch;

            float touchDeltaX = endPos.x - _startPos.x;

            if (touchDeltaX < -sensitivity)
            {
                region.GoRight();
            }
            else if (touchDeltaX > sensitivity)
            {
                region.GoLeft();
            }
        }

        /// <summary>
        /// Moves the carousel directly, with no sound; the resulting OnRegionChanged event is
        /// handled by ChangeRegion.
        /// </summary>
        private void GoLeft()
        {
            Singleton<BuildingCarouselManager>.Instance.GoLeft();
        }

        private void LastRegion()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);
            Singleton<SoundManager>.Instance.PlayUISound(
                Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);
            OnContinue();
        }

        /// <summary>
        /// Logs the shop entry as RegionLocked with the source button, and records 1 through
        /// SetPreviousId before switching to the shop state.
        /// </summary>
        private void GoToShop(string sourceButton)
        {
            O7Analytics.ScreenEnterShop(JALNERIA.ScreenName.RegionLocked.ToString(), sourceButton);
            SetPreviousId(1);
            OnAlternate(GAMESHOP_ID);
        }
    }
}
