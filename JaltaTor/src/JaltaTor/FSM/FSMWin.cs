/*
 * Applies a battle win: it pays the rewards, starts the win camera, and then waits for the player
 * to choose where to go. OnStateEnter raises OnBattleWin, adds the battle's coins, special
 * currencies, character unlocks and reward boxes to the progression, updates the extra-chance
 * counters and soak-box count, and records analytics. The reward bookkeeping runs before
 * base.OnStateEnter, unlike the other states shown, which call the base first. RegisterForEvent
 * connects four UI requests to NextBattle, Builder, Cages and BackToMainMenu; UnRegisterForEvent
 * disconnects them. NextBattle unloads the region scene and advances through OnContinue only from
 * the unload callback. Builder and Cages jump to menu states, and each of these three shows an
 * interstitial.
 */
using JaltaTor.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM
{
    public class FSMWin : GameStateMachinePanel
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The win event is raised before any reward is applied.
            Singleton<ProgressionSystem>.Instance.OnBattleWin?.Invoke();

            Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(Singleton<GameManager>.Instance.CoinsGainInBattle, true);
            // The coin analytics entry uses the total of started battles as its label and the coin
            // balance after the coins were added.
            O7Analytics.Battle("coins", Singleton<DataManager>.Instance.PlayerData.GetTotalBattlesStarted().ToString(),
                Singleton<GameManager>.Instance.CoinsGainInBattle, Singleton<DataManager>.Instance.PlayerData.GetCoins());

            if (Singleton<GameManager>.Instance.BattleState.CurrenciesGained.Count > 0)
            {
                // Every gained currency ID is handled as a single unit: it is logged in the
                // consecutive-battle list, adds 1 to that currency and, if the token unlocks a
                // character, records the unlock.
                foreach (string currencyId in Singleton<GameManager>.Instance.BattleState.CurrenciesGained)
                {
                    Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle.Add(currencyId);

                    int currencyNumber = 1;
                    Singleton<ProgressionSystem>.Instance.ModifySpecialCurrency(currencyId, currencyNumber);
                    O7Analytics.Battle(currencyId, Singleton<DataManager>.Instance.PlayerData.GetTotalBattlesStarted().ToString(),
                        currencyNumber, Singleton<DataManager>.Instance.PlayerData.GetCurrency(currencyId));

                    var unlockedCharacter = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase().GetCharacterUnlockedWithToken(currencyId);
                    // A null result means the token unlocks no character, so nothing is recorded.
                    if (unlockedCharacter != null)
                    {
                        Singleton<DataManager>.Instance.PlayerData.AddNewCharcterUnlocked(unlockedCharacter.Id);
                    }
                }
                // Gaining any currency resets the token extra chance; a win with no currency
                // increases it instead.
                Singleton<ProgressionSystem>.Instance.ResetTokenAditionalChance();
            }
            else
            {
                Singleton<ProgressionSystem>.Instance.AddTokenAditionalChance();
            }

            // Called only after all currency bookkeeping has been done.
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            // The fade and the Dancing camera are started together and are reversed at exit by
            // BackToNormal.
            Singleton<CameraManager>.Instance.CameraFadeEffect.FadeToBlack(.4f);
            Vector3 targetPosition = Singleton<PlayerManager>.Instance.GetAll()[0].transform.position; // 0 parce que il y a que 1 player qui gagne
            Singleton<CameraManager>.Instance.SpecCam(ECameraId.Dancing, targetPosition, 1.5f, .3f, .7f);

            //Give Boxes
            if (Singleton<GameManager>.Instance.RaccoonBoxGained.Count > 0)
            {
                foreach(int  b in Singleton<GameManager>.Instance.RaccoonBoxGained)
                {
                    // Each stored int is cast straight to ERarityId and queued as a delayed reward
                    // box.
                    Singleton<ProgressionSystem>.Instance.AddDelayedRewardBox((ERarityId)b);
                } 
                // As with tokens, any box gained resets the box extra chance, and a win with no
                // box increases it.
                Singleton<ProgressionSystem>.Instance.ResetBoxAditionalChance();
            }
            else
            {
                Singleton<ProgressionSystem>.Instance.AddBoxAditionalChance();
            }
            Singleton<ProgressionSystem>.Instance.IncreaseSoakboxCount(Singleton<GameManager>.Instance.GetRaccoonKilled());
            // The analytics battle is closed with the "win" result after all rewards have been
            // applied.
            Singleton<AnalyticsBattleRecorderManager>.Instance.EndBattle("win");
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The fade is undone after the base exit.
            base.OnStateExit(animator, animatorStateInfo, layerIndex);
            Singleton<CameraManager>.Instance.CameraFadeEffect.BackToNormal();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();

            // Each handler attached here is removed in UnRegisterForEvent, so each UI request
            // reaches this state at most once per registration.
            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested += NextBattle;
            Singleton<UIGameManager>.Instance.OnBuilderStateRequested += Builder;
            Singleton<UIGameManager>.Instance.OnOpenBoxesStateRequested += Cages;
            Singleton<UIGameManager>.Instance.OnBackToMenuStateRequested += BackToMainMenu;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();

            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested -= NextBattle;
            Singleton<UIGameManager>.Instance.OnBuilderStateRequested -= Builder;
            Singleton<UIGameManager>.Instance.OnOpenBoxesStateRequested -= Cages;
            Singleton<UIGameManager>.Instance.OnBackToMenuStateRequested -= BackToMainMenu;
        }

        /// <summary>
        /// Advances only when the region scene has finished unloading, not when the request
        /// arrives.
        /// </summary>
        public void NextBattle()
        {
            Singleton<UIGameManager>.Instance.HideAllPanel();
            Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIRunningWheel).Show();
            Singleton<JALNERIA>.Instance.ShowInterstitial(JALNERIA.ScreenName.WinScreen, JALNERIA.ScreenName.GameBattle);

            // The handler is subscribed before the unload starts, so the unload event cannot fire
            // before it is attached.
            SceneManager.sceneUnloaded += OnUnload;
            // RegionScene.Value is read here, and OnUnload then sets RegionScene to null, so this
            // runs once per loaded region scene.
            SceneManager.UnloadSceneAsync(Singleton<GameManager>.Instance.RegionScene.Value);

            Singleton<SoundManager>.Instance.StopAllSound();
        }
        
        public void OnUnload(Scene scene)
        {
            // The handler removes itself first, so it reacts to just one sceneUnloaded event for
            // each NextBattle call.
            SceneManager.sceneUnloaded -= OnUnload;

            // Guarded by IsInstantiated, so the reset is skipped if the GameManager no longer
            // exists.
            if (Singleton<GameManager>.IsInstantiated)
                Singleton<GameManager>.Instance.RegionScene = null;

            OnContinue();
        }

        public void BackToMainMenu()
        {
            // Leaves through OnExit with WinScreen and true, then stops all sound.
            OnExit(JALNERIA.ScreenName.WinScreen, true);
            Singleton<SoundManager>.Instance.StopAllSound();
        }

        public void Builder()
        {
            // The state jump is requested before the interstitial for the Builder screen is asked
            // for.
            JumpInterScene(StateMachineState.MENU_BUILDER);
            Singleton<JALNERIA>.Instance.ShowInterstitial(JALNERIA.ScreenName.WinScreen, JALNERIA.ScreenName.Builder);
        }
        
        public void Cages()
        {
            // Same pattern as Builder, but it jumps to MENU_CAGES and tags the interstitial with
            // BoxMenu.
            JumpInterScene(StateMachineState.MENU_CAGES);
            Singleton<JALNERIA>.Instance.ShowInterstitial(JALNERIA.ScreenName.WinScreen, JALNERIA.ScreenName.BoxMenu);
        }

        /// <summary>
        /// The only state shown that returns true.
        /// </summary>
        protected override bool SendScreenEnter()
        { 
            return true;
        }
    }
}
