/*
 * Brings up the menu scene as a chain of callbacks. It resets sound, then loads menu data
 * asynchronously, and the loader calls MenuDataReady when done. MenuDataReady prepares the
 * tutorial and goes on to LocalizationReady, which starts the LoadUI coroutine. LoadUI initializes
 * the UI, camera, carousel and character. When the carousel reports a ready region preset,
 * OnAtLeastOneRegionPresetReady applies the tutorial grants, starts the menu music and lets the
 * route continue. Each step assumes the previous one has completed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM
{
    public class FSMMenuSetup : StateMachineRoute
    {
        protected override void OnStateMachineRouteReady()
        {
            base.OnStateMachineRouteReady();
            Singleton<SoundManager>.Instance.UnPauseAllSound();
            Singleton<SoundManager>.Instance.MuteVoiceAudioSource();
            Singleton<SoundManager>.Instance.StopAllSound();
            Singleton<SoundManager>.Instance.StopAmbLoop();
            Singleton<SoundManager>.Instance.StopSfxLoop();
            // Nothing after this point runs until the loader invokes MenuDataReady.
            Singleton<DataManager>.Instance.MemoryData.LoadMenuData(MenuDataReady);
        }

        private void MenuDataReady()
        {
            // The tutorial manager is created only when either menu tutorial is unfinished, which
            // is why the ready handler later checks IsInstantiated before using it.
            if (!Singleton<ProgressionSystem>.Instance.IsMenuTutoCompleted() ||
                !Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted())
            {
                Singleton<TutoManager>.Instance.Init();
                Singleton<TutoManager>.Instance.ResetTuto();
            }

            LocalizationReady();
        }

        private void LocalizationReady()
        {
            Singleton<CoroutineManager>.Instance.StartCoroutine(LoadUI());
        }

        private IEnumerator LoadUI()
        {
            Singleton<ProgressionSystem>.Instance.UnlockAllDefaultCharacters();
            Singleton<ProgressionSystem>.Instance.UpdateInstantRewardBox();
            Singleton<UIMenuManager>.Instance.Init(Singleton<DataManager>.Instance.MemoryData.GetUiMenuDatabase());
            Singleton<UIMenuManager>.Instance.ResetPanels();
            Singleton<CameraMenuManager>.Instance.Init();
            // Waiting one frame separates UI and camera initialization from carousel and character
            // initialization.
            yield return null;

            // Subscribing before Init ensures a ready event raised during Init is not missed.
            Singleton<BuildingCarouselManager>.Instance.OnAtLeastOneReady += OnAtLeastOneRegionPresetReady;
            Singleton<BuildingCarouselManager>.Instance.Init();
            Singleton<CurrentCharacterMenu>.Instance.Init();
        }

        private void OnAtLeastOneRegionPresetReady()
        {
            // Unsubscribing first makes this body run only once, even if further presets report
            // ready later.
            Singleton<BuildingCarouselManager>.Instance.OnAtLeastOneReady -= OnAtLeastOneRegionPresetReady;

            Singleton<BuildingCarouselManager>.Instance.RefreshCurrentRegionUpgrades();

            Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRunningWheel).Hide();

            if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsMenuTutoCompleted() &&
                Singleton<TutoManager>.Instance.IsMtsValid())
            {
                // Tops coins up to exactly the cost of the next house upgrade. For example, a cost
                // of 500 with 320 coins adds 180, and coins already at or above the cost are left
                // untouched.
                if (Singleton<TutoManager>.Instance.CurrentMenuStep().GiveEnoughGoldToBuild &&
                    Singleton<DataManager>.Instance.PlayerData.GetCoins() <
                    Singleton<ProgressionSystem>.Instance.GetNextHouseUpgradeCoinCost(0))
                {
                    Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(
                        Singleton<ProgressionSystem>.Instance.GetNextHouseUpgradeCoinCost(0) -
                        Singleton<DataManager>.Instance.PlayerData.GetCoins(), true);
                }

                if (Singleton<TutoManager>.Instance.CurrentMenuStep().GiveEnoughDelayedRewardBox)
                {
                    // The existing delayed boxes are cleared before the Rare box is added, so
                    // earlier boxes do not remain alongside it.
                    Singleton<DataManager>.Instance.PlayerData.ClearDelayedRewardBox();
                    Singleton<ProgressionSystem>.Instance.AddDelayedRewardBox(ERarityId.Rare);
                }

                if (Singleton<TutoManager>.Instance.CurrentMenuStep().GiveFreeGiftBox)
                {
                    // Clearing, adding one Basic box and resetting its timer gives the tutorial a
                    // free gift box that is ready now.
                    Singleton<DataManager>.Instance.PlayerData.ClearInstantRewardBox();
                    Singleton<ProgressionSystem>.Instance.AddInstantRewardBox(ERarityId.Basic);
                    Singleton<ProgressionSystem>.Instance.ResetNextInstantRewardBoxTimer();
                }
            }

            // The null-conditional invoke skips this call when nothing is subscribed.
            Singleton<ProgressionSystem>.Instance.OnTutoMenu?.Invoke();

            Singleton<SoundManager>.Instance.UnMuteVoiceAudioSource();
            Singleton<SoundManager>.Instance.PlayMenuMusic();
            
            Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRunningWheel).Hide();

            // Lets the route proceed only after region presets, tutorial grants and music are in
            // place.
            OnStateMachineRouteContinue();
        }
    }
}
