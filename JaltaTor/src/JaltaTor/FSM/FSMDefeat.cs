/*
 * Controls the defeat screen. On entering, it fades to black, plays the lose sound and pauses all
 * sound; on exit, it undoes the fade and unpauses. Three UI events drive it: a watch-ad request,
 * the previous button that exits to the menu, and the next-battle request. A rewarded video
 * watched to the end takes the alternate transition instead of continuing. The next-battle path
 * unloads the region scene and continues only once Unity reports the unload.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM {
    /// <summary>
    /// Classe controller de l'état défaite
    /// </summary>
    public class FSMDefeat : GameStateMachinePanel
    {
	    /// <summary>
	    /// The alternate index passed to OnAlternate after a rewarded video is watched to the end.
	    /// </summary>
	    private const int WATCH_AD = 1;

	    public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );
            Singleton<CameraManager>.Instance.CameraFadeEffect.FadeToBlack( 0.4f );
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UILooseSfx);
            Singleton<SoundManager>.Instance.PauseAllSound();
        }

        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            Singleton<CameraManager>.Instance.CameraFadeEffect.BackToNormal();
            base.OnStateExit( animator, stateInfo, layerIndex );
            Singleton<SoundManager>.Instance.UnPauseAllSound();
        }

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();

            Singleton<UIGameManager>.Instance.OnWatchAdStateRequested += DisplayWatchAdScreen;
	        Singleton<UIGameManager>.Instance.OnPreviousButton += OnExitToMenu;
            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested += GoBtnPressed;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();

            Singleton<UIGameManager>.Instance.OnWatchAdStateRequested -= DisplayWatchAdScreen;
            Singleton<UIGameManager>.Instance.OnPreviousButton -= OnExitToMenu;
            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested -= GoBtnPressed;
	    }

        /// <summary>
        /// Shows a ContinueBattle rewarded video tagged with the current battle attempt if one is
        /// loaded. Otherwise, the lose panel falls back to ShowDefault.
        /// </summary>
        private void DisplayWatchAdScreen()
        {
            if(JALNERIA.Instance.IsRewardedVideoLoaded())
            {
                JALNERIA.Log("*** AD - Show Video");
                JALNERIA.Instance.ShowRewardVideo(OnRewardVideoViewed, ERewardVideoType.ContinueBattle, Singleton<AnalyticsBattleRecorderManager>.Instance.GetBattleAttempt());
            }
            else
            {
                    JALNERIA.Log("*** AD - ShowDefault");
                    (Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIBattleLose) as UIBattleLose).ShowDefault();
            }
        }

        /// <summary>
        /// A complete view leaves defeat through the alternate transition. An interrupted view
        /// restarts the lose panel's slider if another video is loaded, and otherwise shows the
        /// default panel. Either way, the state stays in defeat.
        /// </summary>
        private void OnRewardVideoViewed(bool isComplete)
        {
            if(isComplete)
            {
                JALNERIA.Log("*** AD - Video completed");
                OnAlternate(WATCH_AD);
            }
            else
            {
                JALNERIA.Log("*** AD - Video interupted");
                if(JALNERIA.Instance.IsRewardedVideoLoaded())
                {
                    (Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIBattleLose) as UIBattleLose).StartSlider();
                }
                else
                {
                    JALNERIA.Log("*** AD - ShowDefault");
                    (Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIBattleLose) as UIBattleLose).ShowDefault();

                    return;
                }
            }
        }

        /// <summary>
        /// Restores normal time, records the battle as a loss, raises OnBattleLose, stops all sound
        /// and asks the UI to return to the menu from the lose screen.
        /// </summary>
        private void OnExitToMenu()
        {
	        Time.timeScale = 1;

            Singleton<AnalyticsBattleRecorderManager>.Instance.EndBattle( "lose" );

            Singleton<ProgressionSystem>.Instance.OnBattleLose?.Invoke();
            Singleton<SoundManager>.Instance.StopAllSound();
            Singleton<UIGameManager>.Instance.OnBackToMenu?.Invoke( JALNERIA.ScreenName.LoseScreen, false );
        }

        /// <summary>
        /// Records the loss the same way as the menu exit, then hides the lose panel before
        /// unloading the region scene.
        /// </summary>
        public void GoBtnPressed()
        {
            Singleton<AnalyticsBattleRecorderManager>.Instance.EndBattle( "lose" );

            Singleton<ProgressionSystem>.Instance.OnBattleLose?.Invoke();

            Singleton<UIGameManager>.Instance.HidePanel( EGamePanelID.UIBattleLose );

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);

			// Unload Region Scene
            SceneManager.sceneUnloaded += OnUnload;
            // RegionScene must hold a value here, because Value is read from it. The handler is
            // subscribed before the unload starts, so the event is not missed.
            SceneManager.UnloadSceneAsync( Singleton<GameManager>.Instance.RegionScene.Value );
        }

        public void OnUnload(Scene scene)
        {
            // Unsubscribes first so the handler runs once, then clears RegionScene so the next
            // battle reset can store a new one.
            SceneManager.sceneUnloaded -= OnUnload;
            Singleton<GameManager>.Instance.RegionScene = null;

            OnContinue();
        }

        protected override bool SendScreenEnter()
        {
            return true;
        }
    }
}
