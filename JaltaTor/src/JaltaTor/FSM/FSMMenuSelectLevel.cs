/*
 * Runs the level-select hub menu as an Animator state. On entry it unlocks the next region once
 * reconstruction is complete, refreshes the character's red mark and idle animation, and shows the
 * current region preset. If currencies were gained in consecutive battles, it also starts TokenSeq
 * to fly them toward the character. While the state is active, menu and carousel events reach
 * handlers that switch states through OnAlternate with integer ids, and most handlers return early
 * while the locked flag is set during a soak-box sequence. OnStateExit removes the swipe
 * subscriptions and stops any token animation that is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMMenuSelectLevel : MenuStateMachinePanel, IStateMachineGate
    {
        /// <summary>
        /// These ids are passed to OnAlternate to choose the next menu state; LOCKED is used by
        /// ChangeRegion when the carousel lands on a region that is not unlocked.
        /// </summary>
        private const int CAROUSEL_ID = 1;
        private const int SETTINGS_ID = 2;
        private const int GAMESHOP_ID = 4;
        private const int COLLECTION_ID = 5;
        private const int OPENCAGE_ID = 6;
        private const int LOCKED = 11;
        /// <summary>
        /// Set by StopTutoDuringSoakBox and cleared by the Unlock coroutine once the reward-box
        /// sequence ends; while true, the guarded handlers ignore their events.
        /// </summary>
        private bool locked = false;
        /// <summary>
        /// Bounds, in seconds, for the random delay between idle animations; with 4 and 8, a fidget
        /// fires somewhere between 4 and 8 seconds after the previous one.
        /// </summary>
        public float fidgetMinFrequancy = 4f;
        public float fidgetMaxFrequancy = 8f;

        /// <summary>
        /// Countdown decremented every frame in OnStateUpdate, and redrawn from the fidget range on
        /// entry and after each fidget fires.
        /// </summary>
        private float timeBeaforNextFidget;

        /// <summary>
        /// Replaced by a new list on every entry, so the inventory saved by SavePowerUp holds only
        /// the power-ups added since the latest entry.
        /// </summary>
        private List<PowerUpDatabase.EPowerUpName> _stokedPowerUp;

        /// <summary>
        /// Handle of the TokenSeq coroutine. It is set only when that coroutine starts and cleared
        /// only in OnStateExit, which uses a non-null value as the signal to tear the popup
        /// animation down.
        /// </summary>
        private Coroutine c;

        private Vector2 _startPos;
        /// <summary>
        /// Minimum horizontal distance between touch start and end, in the same units as the touch
        /// positions, before a release counts as a swipe.
        /// </summary>
        private const float sensitivity = 0.1f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);

            // The IsNextRegionUnlocked check makes this run at most once per completed region;
            // later entries skip it. After unlocking, the carousel moves right to the new region.
            if (Singleton<ProgressionSystem>.Instance.IsRegionReconstructionCompleted() &&
                !Singleton<ProgressionSystem>.Instance.IsNextRegionUnlocked())
            {
                Singleton<ProgressionSystem>.Instance.UnlockNextRegion();
                Singleton<BuildingCarouselManager>.Instance.GoRight();
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                    .CharacterSelectionButton);
            }

            // Swipe handlers are attached only if this panel is active at entry. OnStateExit tests
            // the same condition before detaching, so both checks must see the panel in the same
            // state for the subscriptions to stay paired.
            if (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRegionSwitch).isActiveAndEnabled)
            {
                Singleton<InputManager>.Instance.OnTouchBegin += OnTouchBegin;
                Singleton<InputManager>.Instance.OnTouchEnd += OnTouchEnd;
            }

            // The red mark is shown when at least one new character exists and hidden otherwise.
            if (Singleton<DataManager>.Instance.PlayerData.GetNumberOfNewCharacter() > 0)
            {
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.ShowHideRedMark(true);
            }
            else
            {
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.ShowHideRedMark(false);
            }

            // Plays one random animation at once; the countdown set just below schedules the next
            // one.
            Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.AnimatorSetTrigger(
                CharacterMenu.TriggerPlayRandomAnim);


            timeBeaforNextFidget = UnityEngine.Random.Range(fidgetMinFrequancy, fidgetMaxFrequancy);

            _stokedPowerUp = new List<PowerUpDatabase.EPowerUpName>();

            // Because the list was just recreated, the inventory saved after this call holds a
            // single rocket entry.
            AddPowerUp(PowerUpDatabase.EPowerUpName.RocketPowerUp);

            // The delay is set before ShowCurrentRegionPreset so the preset display uses it.
            Singleton<BuildingCarouselManager>.Instance.timeToShow = 0.5f;
            Singleton<BuildingCarouselManager>.Instance.ShowCurrentRegionPreset();

            // TokenSeq reads element 0 of this list, so the count check also protects that index.
            if(Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle.Count>0)
                c = Singleton<CoroutineManager>.Instance.StartCoroutine(TokenSeq());

            Singleton<SoundManager>.Instance.UnMuteVoiceAudioSource();


            UIPanel UIConfirmationExitGame = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIConfirmationExitGame);

            // parent change for no overlapping with released button
            if (UIConfirmationExitGame != null)
                UIConfirmationExitGame.transform.SetParent(Singleton<UIMenuManager>.Instance.popupLayout, false);
        }

        /// <summary>
        /// Flies the gained currencies to the character. It waits 0.5 s, shows the coin-and-key
        /// popup, and aims its animation from the GO panel's first focusable element to 150 pixels
        /// above the character's screen position, then plays it. After another 0.5 s it preselects
        /// a locked character affordable with the first gained currency, if one exists. Last, it
        /// clears the gained list so the animation does not replay on the next entry.
        /// </summary>
        IEnumerator TokenSeq()
        {

            float time=0;
            yield return new WaitForSeconds(0.5f);
            UIPopupCoinAndKey uIPopupCoinAndKey =
            Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey,true) as UIPopupCoinAndKey;
            uIPopupCoinAndKey.CalculateTime(out time);

            IFocusable uIGOButtonPanel = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIGOButtonPanel) as IFocusable;
            UIPanel myCharWoman = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UICharacterSelected);
            // The character's world position is converted to screen space, then raised by 150 so
            // the target sits above the model rather than at its feet.
            Vector2 endPos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.gameObject.transform.position);
            endPos.y += 150f;

            uIPopupCoinAndKey.Init(uIGOButtonPanel.GetFocusableElement(0), endPos, 2.5f, 1.7f, 0, 0, Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle);
            uIPopupCoinAndKey.CreateSequence();
            uIPopupCoinAndKey.Play();


            yield return new WaitForSeconds(0.5f);



            // The same lookup is made twice, once to test for null and once to read the Id. A null
            // result leaves the carousel selection unchanged.
            if (Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase().GetFirstCharacterLockedPlayableWithThisCurrencyBeneathCurrentQuantity(Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle[0]) != null)
            {
                Singleton<BuildingCarouselManager>.Instance.IdSelected = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase().GetFirstCharacterLockedPlayableWithThisCurrencyBeneathCurrentQuantity(Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle[0]).Id;
            }

            Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle.Clear();
            // The red mark is forced on here, whatever the new-character count checked at entry.
            Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.ShowHideRedMark(true);

        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIRegionSwitch).isActiveAndEnabled)
            {
                Singleton<InputManager>.Instance.OnTouchBegin -= OnTouchBegin;
                Singleton<InputManager>.Instance.OnTouchEnd -= OnTouchEnd;
            }

            // Runs when TokenSeq was started, whether or not it has already finished. ShowAsPopup
            // returns the popup, whose DOTween sequence is killed without completing (Kill(false)
            // leaves tweens where they stopped). The coroutine is then stopped and the popup
            // hidden. The gained list is cleared so an interrupted animation is not replayed on
            // the next entry.
            if (c != null)
            {
                UIPopupCoinAndKey uIPopupCoinAndKey =
                Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey, true) as
                UIPopupCoinAndKey;
                
                uIPopupCoinAndKey.mySequence.Kill(false);
                Singleton<CoroutineManager>.Instance.StopCoroutine(c);
                c = null;
                uIPopupCoinAndKey.Hide();
                Singleton<GameManager>.Instance.CurrenciesGainedConsecutiveBattle.Clear();
            }

            base.OnStateExit(animator, stateInfo, layerIndex);
        }

        /// <summary>
        /// Each subscription here has a matching removal in UnRegisterForEvent; a handler added to
        /// one list but not the other stays attached to the singleton after this state ends.
        /// </summary>
        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();

            Singleton<UIMenuManager>.Instance.OnStartGameStateRequested += OnStartGame;
            Singleton<UIMenuManager>.Instance.OnCharacterSelectionStateRequested += DisplayCarousel;
            Singleton<UIMenuManager>.Instance.OnSettingStateRequested += DisplaySettingScreen;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested += GoToShop;
            Singleton<UIMenuManager>.Instance.OnCrossSell += DisplayCrossSell;
            Singleton<UIMenuManager>.Instance.OnOpenBoxesStateRequested += DisplayOpenCageScreen;
            Singleton<UIMenuManager>.Instance.OnBuilderStateRequested += DisplayCollectionScreen;
            Singleton<UIMenuManager>.Instance.OnSoakBoxRequested += StopTutoDuringSoakBox;
            Singleton<UIMenuManager>.Instance.OnLastRequested += LastRegion;
            Singleton<UIMenuManager>.Instance.OnGoLeft += GoLeft;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged += ChangeRegion;
        }

        public void OnTouchBegin(Vector2 startPos)
        {
            _startPos = startPos;
        }

        /// <summary>
        /// A leftward drag moves the region switch right, and a rightward drag moves it left. For
        /// example, a start x of 300 and an end x of 200 give a delta of -100, which is below -0.1,
        /// so GoRight is called. A delta between -0.1 and 0.1 does nothing.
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

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();

            Singleton<UIMenuManager>.Instance.OnStartGameStateRequested -= OnStartGame;
            Singleton<UIMenuManager>.Instance.OnCharacterSelectionStateRequested -= DisplayCarousel;
            Singleton<UIMenuManager>.Instance.OnSettingStateRequested -= DisplaySettingScreen;
            Singleton<UIMenuManager>.Instance.OnShopStateRequested -= GoToShop;
            Singleton<UIMenuManager>.Instance.OnCrossSell -= DisplayCrossSell;
            Singleton<UIMenuManager>.Instance.OnOpenBoxesStateRequested -= DisplayOpenCageScreen;
            Singleton<UIMenuManager>.Instance.OnBuilderStateRequested -= DisplayCollectionScreen;
            Singleton<UIMenuManager>.Instance.OnSoakBoxRequested -= StopTutoDuringSoakBox;
            Singleton<UIMenuManager>.Instance.OnLastRequested -= LastRegion;
            Singleton<UIMenuManager>.Instance.OnGoLeft -= GoLeft;
            Singleton<BuildingCarouselManager>.Instance.OnRegionChanged -= ChangeRegion;
        }

        public void DisplayCarousel()
        {
            if (locked == true)
            {
                return;
            }

            OnAlternate(CAROUSEL_ID);
        }

        public void DisplaySettingScreen()
        {
            OnAlternate(SETTINGS_ID);
        }

        /// <summary>
        /// Logs the shop entry with this screen name and the source button, and records SETTINGS_ID
        /// through SetPreviousId before switching to the shop state.
        /// </summary>
        private void GoToShop(string sourceButton)
        {
            if (locked == true)
            {
                return;
            }

            O7Analytics.ScreenEnterShop(JALNERIA.ScreenName.SelectLevel.ToString(), sourceButton);
            SetPreviousId(SETTINGS_ID);
            OnAlternate(GAMESHOP_ID);
        }

        /// <summary>
        /// Not blocked by the locked flag, unlike the state-switching handlers.
        /// </summary>
        private void DisplayCrossSell()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<JALNERIA>.Instance.ShowNews();
        }

        private void DisplayCollectionScreen()
        {
            if (locked == true)
            {
                return;
            }

            OnAlternate(COLLECTION_ID);
        }

        private void DisplayOpenCageScreen()
        {
            if (locked == true)
            {
                return;
            }

            OnAlternate(OPENCAGE_ID);
        }

        /// <summary>
        /// Locks input and stops the tutorial for the length of the reward-box sequence. The Unlock
        /// coroutine releases the lock and restarts the tutorial when the sequence ends.
        /// </summary>
        private void StopTutoDuringSoakBox()
        {
            locked = true;
            KillTuto();
            Singleton<CoroutineManager>.Instance.StartCoroutine(Unlock());
        }

        /// <summary>
        /// WaitUntil re-evaluates IsSequenceEnded every frame, so the lock is released in the first
        /// frame after the sequence reports that it has ended.
        /// </summary>
        private IEnumerator Unlock()
        {
            UIOpenRewarBox openReward = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIOpenRewardBox) as
                UIOpenRewarBox;

            yield return new WaitUntil(() => openReward.IsSequenceEnded() == true);

            locked = false;

            EnableTuto();
        }

        private void OnStartGame()
        {
            if (locked == true)
            {
                return;
            }

            JumpInterScene(StateMachineState.BATTLE_STARTUP);
        }

        /// <summary>
        /// Raised by the carousel after it moves. A locked region switches to the LOCKED state
        /// without changing the selection; an unlocked one becomes the selected region and shifts
        /// the hub.
        /// </summary>
        public void ChangeRegion(int currentRegion)
        {
            if (locked == true)
            {
                return;
            }

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);


            if (!Singleton<ProgressionSystem>.Instance.IsRegionUnlocked(currentRegion))
            {
                OnAlternate(LOCKED);
                return;
            }

            Singleton<ProgressionSystem>.Instance.SetSelectedRegion(currentRegion);
            Singleton<CurrentCharacterMenu>.Instance.HubShift(true);
        }

        public void LastRegion()
        {
            if (locked == true)
            {
                return;
            }

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);
            // Uses the literal id 12, which has no named constant among the ids above.
            OnAlternate((12));
        }

        public void GoLeft()
        {
            if (locked == true)
            {
                return;
            }

            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx
                .CharacterSelectionButton);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIMenuSelectEnvironment);
            Singleton<BuildingCarouselManager>.Instance.GoLeft();
        }


        /// <summary>
        /// Every call saves the whole list, so the stored inventory always matches _stokedPowerUp
        /// after an add.
        /// </summary>
        public void AddPowerUp(PowerUpDatabase.EPowerUpName powerUpType)
        {
            _stokedPowerUp.Add(powerUpType);
            SavePowerUp();
        }

        /// <summary>
        /// Converts each enum value to its int so the list can be stored by PlayerData.
        /// </summary>
        private void SavePowerUp()
        {
            List<int> powerUps = new List<int>();

            for (int i = 0; i < _stokedPowerUp.Count; i++)
            {
                powerUps.Add((int) _stokedPowerUp[i]);
            }

            Singleton<DataManager>.Instance.PlayerData.SetPowerUpInventory(powerUps);
        }


        /// <summary>
        /// For example, a countdown of 5 reaches zero after about 5 seconds of frame deltas. It
        /// then triggers a random animation and draws a new delay between fidgetMinFrequancy and
        /// fidgetMaxFrequancy.
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            timeBeaforNextFidget -= Time.deltaTime;
            if (timeBeaforNextFidget <= 0)
            {
                Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel.AnimatorSetTrigger(
                    CharacterMenu.TriggerPlayRandomAnim);
                timeBeaforNextFidget = UnityEngine.Random.Range(fidgetMinFrequancy, fidgetMaxFrequancy);
            }
        }
    }
}
