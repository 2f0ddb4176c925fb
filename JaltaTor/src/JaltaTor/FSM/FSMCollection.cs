/*
 * Runs the collection menu state. On entry it shows the current region and slides the character
 * model and its island to the left. On exit it kills those tweens and puts both objects back where
 * they were. While registered it listens to UIMenuManager events for closing, the shop, cage
 * unlocks and house upgrades, and routes each one to a different transition of the base panel.
 * Cage unlocks and house upgrades are counted, and player data is saved on Close only when that
 * count is above zero.
 */
using Ayellowpaper.SerializedCollections;
using DG.Tweening;
using Refactor.DesignPatterns;
using Refactor.DesignPatterns.Quest;
using JaltaTor.Audio;
using JaltaTor.Core;
using JaltaTor.Data;
using JaltaTor.Events;
using JaltaTor.Managers;
using JaltaTor.Shop;
using JaltaTor.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JaltaTor.FSM
{
    public class FSMCollection : MenuStateMachinePanel, IStateMachineGate
    {
        /// <summary>
        /// Used both as the previous-state id and as the alternate transition index when the shop
        /// is requested.
        /// </summary>
        public const int SHOP_ID = 4;

        /// <summary>
        /// Captured on entry so OnStateExit can write the exact starting positions back.
        /// </summary>
        private Vector3 baseModelPosition;
        private Vector3 baseIslandPosition;
        private Tween tweenModel;
        private Tween tweenIsland;

        /// <summary>
        /// Counts cage unlocks and house upgrades since the last Close. A non-zero value makes
        /// Close save player data and reset the count.
        /// </summary>
        private int upgradeThisTime = 0;

        #region StateMachineBehaviour

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo,
            int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            Singleton<BuildingCarouselManager>.Instance.ShowCurrentRegionPreset();
            Singleton<SoundManager>.Instance.UnMuteVoiceAudioSource();

            MoveModelAndIsland();
        }

        private void MoveModelAndIsland()
        {
            baseModelPosition = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.position;
            baseIslandPosition = Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.tomIsland.transform
                .position;

            // Aspect ratio times orthographicSize is half the visible width in world units, and
            // the slide is 0.6 of that. For example, 16:9 with size 5 gives about 1.78 × 5 × 0.6 ≈
            // 5.3 units.
            float offsetX = ((float) Screen.width / Screen.height) * Camera.main.orthographicSize * 0.6f;

            // Both tweens are kept so OnStateExit can kill them if the state ends before the
            // 0.5-second slide finishes.
            tweenModel = Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform
                .DOMoveX(baseModelPosition.x - offsetX, 0.5f, false);
            tweenIsland = Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.tomIsland.transform
                .DOMoveX(baseIslandPosition.x - offsetX, 0.5f, false);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // Kill(false) stops the tweens without jumping them to their end values. The saved
            // positions are then assigned directly.
            tweenModel.Kill(false);
            tweenIsland.Kill(false);

            Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.transform.position = baseModelPosition;
            Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.tomIsland.transform.position =
                baseIslandPosition;
        }

        #endregion

        #region Event Management

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();

            // Each handler added here is removed in UnRegisterForEvent, keeping the two lists
            // matched.
            Singleton<UIMenuManager>.Instance.OnPreviousButton += Close;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested += GoToShop;
            Singleton<UIMenuManager>.Instance.OnCageUnlockRequested += OnOpenCage;
            Singleton<UIMenuManager>.Instance.OnHouseUpgradedRequested += OnHouseUpgradedRequested;

            Singleton<UIMenuManager>.Instance.OnShowPopup += KillTuto;
            Singleton<UIMenuManager>.Instance.OnHidePopup += EnableTuto;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();

            Singleton<UIMenuManager>.Instance.OnPreviousButton -= Close;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested -= GoToShop;
            Singleton<UIMenuManager>.Instance.OnCageUnlockRequested -= OnOpenCage;
            Singleton<UIMenuManager>.Instance.OnHouseUpgradedRequested -= OnHouseUpgradedRequested;

            Singleton<UIMenuManager>.Instance.OnShowPopup -= KillTuto;
            Singleton<UIMenuManager>.Instance.OnHidePopup -= EnableTuto;
        }

        #endregion

        #region Button Management

        public void Close()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonClose);
            Singleton<JALNERIA>.Instance.ShowInterstitial(JALNERIA.ScreenName.Builder, JALNERIA.ScreenName.Menu);
            OnPrevious();

            // Runs after OnPrevious. The save happens only when something was unlocked or
            // upgraded, and resetting the count makes the next save wait for a new change.
            if (upgradeThisTime > 0)
            {
                Singleton<DataManager>.Instance.PlayerData.SaveLocalAndO7();
                upgradeThisTime = 0;
            }
        }

        public void OnOpenCage()
        {
            // Counted so the next Close saves player data.
            upgradeThisTime++;
            Singleton<BuildingCarouselManager>.Instance.FocusOnUnlockedCage();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);
            OnContinue();
        }

        public void OnHouseUpgradedRequested(int houseIndex)
        {
            upgradeThisTime++;
            Singleton<BuildingCarouselManager>.Instance.FocusOnUpgradedHouse(houseIndex);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);
            // House upgrades leave through alternate transition 1, while cage unlocks use
            // OnContinue.
            OnAlternate(1);
        }

        private void GoToShop(string sourceButton)
        {
            O7Analytics.ScreenEnterShop(JALNERIA.ScreenName.Builder.ToString(), sourceButton);
            // Records the shop as the previous id before taking alternate transition SHOP_ID.
            SetPreviousId(SHOP_ID);
            OnAlternate(SHOP_ID);
        }

        #endregion
    }
}
