/*
 * Drives the reward-box panel, which shows one instant (free) box and a row of delayed boxes as 3D
 * chest prefabs spawned under locator transforms. Show subscribes to new-instant-box events,
 * starts the clock spin, hides all 3D elements, rebuilds both box areas and then applies any
 * tutorial focus. ShowTween reveals the matching 3D elements through ShowBox a third of the way
 * into the fade. DoUpdate rewrites the countdown texts and rebuilds the delayed row once a
 * countdown ends. Button handlers play a rewarded video whose callback opens a box, start the
 * delayed timer, or buy a box with coins; the opening paths all show the UIOpenRewardBox popup,
 * and _isRewardPanelRequested, cleared on each Show, limits each showing to one opened popup.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace JaltaTor
{
    /// <summary>
    /// Implements IFocusable so tutorial code can ask for the screen positions of the delayed-box
    /// button, the instant chest or the close button through GetFocusableElement.
    /// </summary>
    public class UIRewardBox : UIPanel, IFocusable
    {
        /// <summary>
        /// Gets a temporary overriding Canvas and GraphicRaycaster when the tutorial step focuses
        /// on closing, and supplies the index-2 focus point.
        /// </summary>
        public GameObject closeBtn;

        /// <summary>
        /// Root of the instant-box area; UpdateInstantRewardBox returns early while it is inactive,
        /// so a tutorial step that hides it also stops chest respawning.
        /// </summary>
        public GameObject FreeBox;
        /// <summary>
        /// Receives the tutorial focus Canvas when the current step points at the delayed box's
        /// open button.
        /// </summary>
        public GameObject RaccoonBox;

        /// <summary>
        /// World Z of the first delayed slot, captured in ResetPanel; Show writes it back so the
        /// tutorial nudge toward the camera does not carry its Z into later showings.
        /// </summary>
        private float delayBoxLocatorZ;

        ///////// Instant Box /////////
        public TextMeshProUGUI instantRewardBoxNumber;
        /// <summary>
        /// Countdown to the next free box, written by UpdateInstantRewardBoxTimer only while zero
        /// instant boxes remain.
        /// </summary>
        public TextMeshProUGUI instantRewardBoxTimer;

        ///////// Delayed Box /////////
        public Transform[] delayedRewardBoxLocator;

        /// <summary>
        /// Both texts always receive the same string: the rarity name of the box in slot 0, or the
        /// buy label when there is no delayed box.
        /// </summary>
        public TextMeshProUGUI delayedRewardBoxButtonText;
        public TextMeshProUGUI delayedRewardBoxButtonTextYellow;
        /// <summary>
        /// UpdateDelayedRewardBoxButton turns these four sub-groups off and then enables at most
        /// one of them for the current state: unlock now by video, start unlocking, open, or buy.
        /// </summary>
        public GameObject delayedRewardBoxButtonUnlockNowGroup;
        public GameObject delayedRewardBoxButtonUnlockGroup;
        public GameObject delayedRewardBoxButtonOpenGroup;
        public GameObject delayedRewardBoxButtonByGroup;
        /// <summary>
        /// Shows either the full unlock time of slot 0's box before its timer starts, or the
        /// remaining time while it runs.
        /// </summary>
        public TextMeshProUGUI delayedRewardBoxButtonTimer;
        public GameObject delayedRewardBoxButtonTimerGroup;
        /// <summary>
        /// Parent of the delayed-box button. It is hidden by the tutorial's remove-price step and
        /// while a timer runs without an available video, and it is re-enabled at the start of
        /// every button refresh.
        /// </summary>
        public GameObject delayedRewardBoxButtonGroup;

        ///////// UI Handling /////////
        public GameObject instantRewardBoxReadyToColectGroup;
        /// <summary>
        /// Shown only when a started delayed timer has elapsed and slot 0 can be opened.
        /// </summary>
        public GameObject delayedRewardBoxReadyToColectGroup;
        public GameObject noDelayedRewardBoxGroup;
        /// <summary>
        /// Shown instead of the instant chest when no free box remains.
        /// </summary>
        public GameObject instantRewardBoxWaingingGroup;

        /// <summary>
        /// Only one of this and the offline variant is active, chosen by whether a rewarded video
        /// is loaded; both keep their last state while no instant box remains.
        /// </summary>
        [SerializeField]
        private GameObject _openInstantRewardBoxButton;
        [SerializeField]
        private GameObject _openInstantRewardBoxButtonOffline;
        /// <summary>
        /// Parent of the single instant chest instance; its children are destroyed and respawned on
        /// each instant refresh.
        /// </summary>
        public Transform instantRewardBoxLocator;

        /// <summary>
        /// Endless linear spins on clock1 and clock2, killed in Hide; rotatingWheel02 is reassigned
        /// on each delayed-button refresh while a timer runs.
        /// </summary>
        public Tween rotatingWheel01 = null;
        public Tween rotatingWheel02 = null;
        public GameObject clock1;
        public GameObject clock2;

        /// <summary>
        /// Animator of the chest spawned in slot 0. The button refresh sets Charging or ReadyToOpen
        /// on it, so slot 0 must be rebuilt before the button update, which UpdateDelayedRewardBox
        /// does in that order.
        /// </summary>
        private Animator _mainDelayedRawardBoxAnimator = null;

        /// <summary>
        /// Set once a box-opening popup is shown. It blocks video callbacks, opening a finished box
        /// and buying until the next Show clears it.
        /// </summary>
        private bool _isRewardPanelRequested = false;
        /// <summary>
        /// True while a countdown is being displayed. When the countdown ends, the next timer tick
        /// rebuilds the delayed row once and clears it, so the row is not rebuilt on every tick.
        /// </summary>
        private bool _needUpdate = false;

        /// <summary>
        /// Saves the first slot's Z so Show can restore it; this requires at least one delayed
        /// locator.
        /// </summary>
        public override void ResetPanel()
        {
            base.ResetPanel();
            delayBoxLocatorZ = delayedRewardBoxLocator[0].position.z;
        }

        public override void Hide()
        {
            base.Hide();
            // Pairs with the subscription Show adds only when the panel was hidden, so at most one
            // handler is attached at a time.
            Singleton<ProgressionSystem>.Instance.OnNewInstantRewardBox -= UpdateInstantRewardBox;
            // Switches off the 3D chest slots and their groups so they do not stay on screen once
            // the panel is hidden.
            Toogle3DElement(false);

            // Kill(false) stops the spins without snapping them to their end rotation.
            if (rotatingWheel02 != null) { rotatingWheel02.Kill(false); }
            if (rotatingWheel01 != null) { rotatingWheel01.Kill(false); }
        }

        /// <summary>
        /// Sets every 3D-related object at once: the no-delayed-box group, each delayed slot, the
        /// instant waiting group and the instant slot. Show uses it to hide all of them until
        /// ShowBox picks which ones to reveal.
        /// </summary>
        private void Toogle3DElement(bool active)
        {
            noDelayedRewardBoxGroup.SetActive(active);

            for (int i = 0; i < delayedRewardBoxLocator.Length; i++)
            {
                delayedRewardBoxLocator[i].gameObject.SetActive(active);
            }
            instantRewardBoxWaingingGroup.SetActive(active);
            instantRewardBoxLocator.gameObject.SetActive(active);
        }

        public override void Show()
        {
            // Checked before base.Show runs, so calling Show again while already shown does not
            // add a second handler.
            if (!_isShown)
            {
                Singleton<ProgressionSystem>.Instance.OnNewInstantRewardBox += UpdateInstantRewardBox;
            }

            base.Show();

            // Each showing allows one new opening popup.
            _isRewardPanelRequested = false;


            // Rotates clock1 to 359 degrees over 6 seconds with FastBeyond360 and loops forever
            // (-1), giving a continuous spin.
            rotatingWheel01 = clock1.transform.DOLocalRotate(new Vector3(0f, 0f, 359), 6f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).Play();
            // Everything 3D starts hidden; the ShowTween callback reveals the right elements
            // through ShowBox.
            Toogle3DElement(false);
            // FreeBox must be active before the refresh below, because UpdateInstantRewardBox does
            // nothing while it is inactive.
            FreeBox.gameObject.SetActive(true);
            // Restores the Z saved in ResetPanel, undoing the Z part of an earlier tutorial nudge.
            delayedRewardBoxLocator[0].transform.position = new Vector3(delayedRewardBoxLocator[0].transform.position.x, delayedRewardBoxLocator[0].transform.position.y, delayBoxLocatorZ);
            UpdateRemainingRewardBox();


            // Applies the current step's flags only while the menu tutorial is unfinished and
            // TutoManager reports a valid step: hide the free box, draw the close button or the
            // delayed box above other UI, or hide the price button.
            if (!Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted())
            {
                if (Singleton<TutoManager>.Instance.IsMtsUIValid())
                {
                    ///////////////////////////////////////////////// hide 
                    if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().RemoveFreeBox)
                    {
                        // Runs after UpdateRemainingRewardBox, so the instant chest has already
                        // been spawned; later instant refreshes return early while FreeBox is
                        // hidden.
                        FreeBox.gameObject.SetActive(false);
                    }

                    if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().RemoveFreeBox)
                    {
                        FreeBox.gameObject.SetActive(false);
                    }
                    ///////////////////////////////////////////////// Focus
                    if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().FocusOnCloseBtnReward)
                    {
                        // A Canvas with overrideSorting at order 1 on the UI sorting layer draws
                        // the close button above its sibling UI, and the GraphicRaycaster lets it
                        // take clicks on that separate canvas. ShowInformationBoxChances destroys
                        // these components.
                        fakeCanvas = closeBtn.AddComponent<Canvas>();
                        fakeGraphicRaycaster = closeBtn.AddComponent<GraphicRaycaster>();

                        fakeCanvas.enabled = true;
                        fakeCanvas.overrideSorting = true;
                        fakeCanvas.sortingLayerName = "UI";
                        fakeCanvas.sortingOrder = 1;
                        fakeGraphicRaycaster.enabled = true;
                    }

                    if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().FocusOnBtnOpenReward)
                    {
                        // Uses the same overriding-canvas setup as the close button on the delayed
                        // box area, and also moves slot 0 five units toward the camera along its
                        // forward axis. The Z restore in the next Show undoes the Z part of that
                        // move.
                        fakeCanvas = RaccoonBox.AddComponent<Canvas>();
                        fakeGraphicRaycaster = RaccoonBox.AddComponent<GraphicRaycaster>();
                        // move the box closer for tuto
                        delayedRewardBoxLocator[0].transform.position = delayedRewardBoxLocator[0].transform.position - Camera.main.transform.forward * 5;

                        fakeCanvas.enabled = true;
                        fakeCanvas.overrideSorting = true;
                        fakeCanvas.sortingLayerName = "UI";
                        fakeCanvas.sortingOrder = 1;
                        fakeGraphicRaycaster.enabled = true;
                    }

                    if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().RemovePriceBtnReward)
                    {
                        // Hides the delayed box's button for this step; any later
                        // UpdateDelayedRewardBoxButton call re-enables the group.
                        delayedRewardBoxButtonGroup.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the instant area first, then the delayed row and its button.
        /// </summary>
        private void UpdateRemainingRewardBox()
        {
            UpdateInstantRewardBox();
            UpdateDelayedRewardBox();
        }

        /// <summary>
        /// Replaces the instant chest with a fresh prefab for the next box's rarity, updates the
        /// count label and picks the online or offline open button. While the panel is shown it
        /// also handles OnNewInstantRewardBox.
        /// </summary>
        private void UpdateInstantRewardBox()
        {
            if (!FreeBox.gameObject.activeSelf) return;

            // Destroy is deferred to the end of the frame, so for the rest of this frame the old
            // chest exists alongside the new one.
            Transform[] previousBox = instantRewardBoxLocator.GetChildrens();
            foreach (Transform child in previousBox)
            {
                if (child != null)
                {
                    Destroy(child.gameObject);
                }
            }

            // With 2 boxes remaining, a chest for the rarity from GetNextInstantRewardBox spawns
            // and the label reads 2; with 0, no chest spawns and the label reads 0.
            if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
            {
                ERarityId rarity = Singleton<DataManager>.Instance.PlayerData.GetNextInstantRewardBox().rarity;
                Instantiate(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity(rarity).chestPrefab, instantRewardBoxLocator);
            }

            instantRewardBoxNumber.text = Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox().ToString();

            // With zero boxes, neither open button is touched and both keep their previous state.
            if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
            {
                if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
                {
                    _openInstantRewardBoxButton.SetActive(true);
                    _openInstantRewardBoxButtonOffline.SetActive(false);
                }
                else
                {
                    _openInstantRewardBoxButton.SetActive(false);
                    _openInstantRewardBoxButtonOffline.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The fade length scales with the remaining alpha. With alpha 0.25 and FadeTime 0.4 it
        /// takes (1 - 0.25) * 0.4 = 0.3 s and ShowBox fires at 0.1 s; starting fully visible gives
        /// length 0, so the callback fires immediately.
        /// </summary>
        protected override Tween ShowTween
        {
            get
            {
                float animationLength = (1f - _canvasGroup.alpha) * FadeTime;

                Sequence sequence = DOTween.Sequence();

                sequence.Insert(0f, _canvasGroup.DOFade(1f, animationLength).SetEase(Ease.Linear));
                sequence.InsertCallback(animationLength / 3, delegate
                {
                    ShowBox();
                });

                return sequence;
            }
        }

        /// <summary>
        /// Reveals the 3D elements that match the current counts: the instant chest and ready group
        /// when a free box remains, else the waiting group; the empty group only when there are 0
        /// delayed boxes; and slots 0 to count-1. For example, 5 slots with 2 delayed boxes
        /// activate slots 0 and 1 and hide slots 2 to 4.
        /// </summary>
        public void ShowBox()
        {
            if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
            {
                instantRewardBoxReadyToColectGroup.SetActive(true);
                instantRewardBoxWaingingGroup.SetActive(false);
                instantRewardBoxLocator.gameObject.SetActive(true);
            }
            else
            {
                instantRewardBoxReadyToColectGroup.SetActive(false);
                instantRewardBoxWaingingGroup.SetActive(true);
                instantRewardBoxLocator.gameObject.SetActive(false);
            }

            if (Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber() == 0)
            {
                noDelayedRewardBoxGroup.SetActive(true);
            }
            else
            {
                noDelayedRewardBoxGroup.SetActive(false);
            }

            for (int i = 0; i < delayedRewardBoxLocator.Length; i++)
            {
                if (i < Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber())
                {
                    delayedRewardBoxLocator[i].gameObject.SetActive(true);
                }
                else
                {
                    delayedRewardBoxLocator[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Clears every delayed slot and spawns one chest per stored box in slot order, then clears
        /// the new flags and refreshes the button. Slots past the box count stay empty, and boxes
        /// past the slot count get no chest.
        /// </summary>
        private void UpdateDelayedRewardBox()
        {
            for (int i = 0; i < delayedRewardBoxLocator.Length; i++)
            {
                Transform[] previousBox = delayedRewardBoxLocator[i].GetChildrens();
                foreach (Transform child in previousBox)
                {
                    Destroy(child.gameObject);
                }

                if (i < Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber())
                {
                    ERarityId rarity = Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBox(i).rarity;
                    GameObject chest = Instantiate(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity(rarity).chestPrefab, delayedRewardBoxLocator[i]);
                    // Slot 0 holds the box the button acts on, so its animator is kept for the
                    // charging and ready states; the other slots show a red mark instead when
                    // their box is flagged new.
                    if (i == 0)
                    {
                        _mainDelayedRawardBoxAnimator = chest.GetComponent<Animator>();
                    }
                    else
                    {
                        chest.GetComponent<RewardBoxInstance>().redMarckGroup.gameObject.SetActive(Singleton<ProgressionSystem>.Instance.IsDelayedRewardBoxNew(i));
                    }
                }
            }

            // Runs after the marks are set, so the marks reflect the new flags as they were before
            // this clear.
            Singleton<ProgressionSystem>.Instance.RemoveDelayedRewardBoxIsNew();
            // Must follow the spawning loop, because the button update uses the animator of the
            // new slot-0 chest.
            UpdateDelayedRewardBoxButton();
        }

        /// <summary>
        /// Resets every sub-group, then enables one by state. No delayed box gives buy. A box not
        /// yet started (opening index -1) gives unlock plus the static timer. A started box with
        /// time left gives the timer and either unlock-now or a hidden button. An elapsed timer
        /// gives open plus ready-to-collect.
        /// </summary>
        private void UpdateDelayedRewardBoxButton()
        {
            delayedRewardBoxButtonGroup.SetActive(true);

            delayedRewardBoxButtonUnlockNowGroup.SetActive(false);
            delayedRewardBoxButtonUnlockGroup.SetActive(false);
            delayedRewardBoxButtonOpenGroup.SetActive(false);
            delayedRewardBoxButtonByGroup.SetActive(false);
            delayedRewardBoxReadyToColectGroup.SetActive(false);

            delayedRewardBoxButtonTimerGroup.SetActive(false);

            if (Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber() > 0)
            {
                noDelayedRewardBoxGroup.SetActive(false);

                // An opening index of -1 means no delayed box's timer has been started.
                if (Singleton<DataManager>.Instance.PlayerData.DelayedRewrdBoxOpeningIndex == -1)
                {
                    delayedRewardBoxButtonTimerGroup.SetActive(true);
                    // The clock2 spinner is hidden while nothing unlocks; the timer group still
                    // shows the full unlock time written by UpdateDelayedRewardBoxTimer.
                    clock2.transform.parent.gameObject.SetActive(false);

                    delayedRewardBoxButtonUnlockGroup.SetActive(true);
                }
                else
                {
                    clock2.transform.parent.gameObject.SetActive(true);
                    rotatingWheel02 = clock2.transform.DOLocalRotate(new Vector3(0f, 0f, 359), 6f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).Play();
                    // TotalHours is fractional, so any positive remaining span, even one second,
                    // counts as still charging.
                    if (Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).TotalHours > 0)
                    {
                        delayedRewardBoxButtonTimerGroup.SetActive(true);

                        _mainDelayedRawardBoxAnimator.SetBool("Charging", true);


                        if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded() && Singleton<ProgressionSystem>.Instance.CanShowAd(ERewardVideoType.BoxOpenDelayed))
                        {
                            delayedRewardBoxButtonUnlockNowGroup.SetActive(true);
                        }
                        else
                        {
                            // Without a loaded video that CanShowAd allows, the whole button is
                            // hidden and the player waits for the timer.
                            delayedRewardBoxButtonGroup.SetActive(false);
                        }
                    }
                    else
                    {
                        _mainDelayedRawardBoxAnimator.SetBool("ReadyToOpen", true);

                        delayedRewardBoxButtonOpenGroup.SetActive(true);
                        delayedRewardBoxReadyToColectGroup.SetActive(true);
                    }
                }

                // The label names slot 0's rarity because the button always acts on the box in
                // slot 0.
                delayedRewardBoxButtonText.text = Localization.Instance.GetTranslationText(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity(Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBox(0).rarity).localisationKey);
                delayedRewardBoxButtonTextYellow.text = Localization.Instance.GetTranslationText(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity(Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBox(0).rarity).localisationKey);
            }
            else
            {
                noDelayedRewardBoxGroup.SetActive(true);

                delayedRewardBoxButtonByGroup.SetActive(true);
                // With no delayed box the button becomes a coin purchase, and both texts show the
                // buy label.
                delayedRewardBoxButtonText.text = Localization.Instance.GetTranslationText("HUB_RACCOON_BOX_BUY");
                delayedRewardBoxButtonTextYellow.text = Localization.Instance.GetTranslationText("HUB_RACCOON_BOX_BUY");
            }
        }

        /// <summary>
        /// Refreshes both countdown texts, delayed first; calling it repeatedly is what makes the
        /// countdowns tick.
        /// </summary>
        public void DoUpdate()
        {
            UpdateDelayedRewardBoxTimer();
            UpdateInstantRewardBoxTimer();
        }

        /// <summary>
        /// Before a timer starts, shows slot 0's full unlock time; while one runs, shows the
        /// remaining time. In either branch, if the previous tick displayed a countdown and there
        /// is now nothing to count, the row is rebuilt once.
        /// </summary>
        private void UpdateDelayedRewardBoxTimer()
        {
            if (Singleton<DataManager>.Instance.PlayerData.DelayedRewrdBoxOpeningIndex == -1)
            {
                if (Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber() > 0)
                {
                    ERarityId rarity = Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBox(0).rarity;
                    // The configured time is used as minutes: 150 becomes 2 h 30 min 0 s. Hours is
                    // the hour component only, so 1500 minutes (1 day 1 h) displays as 1.
                    TimeSpan timeToOpen = new TimeSpan(0, Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity(rarity).timeToOpen, 0);
                    string text = string.Format(Localization.Instance.GetTranslationText("HUB_RACCOON_BOX_TIMER_LONG_{0}_{1}_{2}"), timeToOpen.Hours.ToString(), timeToOpen.Minutes.ToString("00"), timeToOpen.Seconds.ToString("00"));
                    delayedRewardBoxButtonTimer.text = text;
                    _needUpdate = true;
                }
                else
                {
                    // Reached after the last delayed box is gone while no timer ran; the rebuild
                    // switches the row to its empty, buy state once.
                    if (_needUpdate)
                    {
                        _needUpdate = false;
                        UpdateDelayedRewardBox();
                    }
                }
            }
            else
            {
                // While time remains, the text shows it; on the first tick after it reaches zero,
                // the rebuild switches the button to its open state.
                if (Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).TotalHours > 0)
                {
                    string text = string.Format(Localization.Instance.GetTranslationText("HUB_RACCOON_BOX_TIMER_LONG_{0}_{1}_{2}"), Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).Hours.ToString(), Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).Minutes.ToString("00"), Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).Seconds.ToString("00"));
                    delayedRewardBoxButtonTimer.text = text;
                    _needUpdate = true;
                }
                else
                {
                    if (_needUpdate)
                    {
                        _needUpdate = false;
                        UpdateDelayedRewardBox();
                    }
                }
            }
        }

        /// <summary>
        /// Only while no free box remains, shows the time to the next one. The count is read again
        /// after GetNextFreeRewardBoxTime, and if it is now above zero the chest is rebuilt and
        /// ShowBox reveals it.
        /// </summary>
        private void UpdateInstantRewardBoxTimer()
        {
            if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() == 0)
            {
                TimeSpan timeToOpen = Singleton<ProgressionSystem>.Instance.GetNextFreeRewardBoxTime();
                string text = string.Format(Localization.Instance.GetTranslationText("HUB_FREE_BOX_TIMER_{0}_{1}_{2}"), timeToOpen.Hours.ToString(), timeToOpen.Minutes.ToString("00"), timeToOpen.Seconds.ToString("00"));
                instantRewardBoxTimer.text = text;
                if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
                {
                    UpdateInstantRewardBox();
                    ShowBox();
                }
            }
        }

        /// <summary>
        /// Passed to ShowRewardVideo, and also called directly with true when no video is loaded.
        /// The popup receives the next box's rarity, tagged "free", before RemoveInstantRewardBox
        /// consumes that box. The chest refresh runs even when the view was not completed.
        /// </summary>
        public void OnInstantRewardVideoWatched(bool isDone)
        {
            if (isDone && _isRewardPanelRequested == false)
            {
                UIOpenRewarBox uiOpenRewardBox = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIOpenRewardBox) as UIOpenRewarBox;
                // Notifies the tutorial and menu listeners that a box is opening before the box is
                // removed.
                Singleton<ProgressionSystem>.Instance.OnTutoInstantBoxClicked?.Invoke();
                Singleton<UIMenuManager>.Instance.OnRewardBoxOpening?.Invoke();
                uiOpenRewardBox.SetRewardBox(Singleton<DataManager>.Instance.PlayerData.GetNextInstantRewardBox().rarity, "free");
                Singleton<DataManager>.Instance.PlayerData.RemoveInstantRewardBox();

                _isRewardPanelRequested = true;
            }
            UpdateInstantRewardBox();
        }

        /// <summary>
        /// On a completed view, calls RemoveDelayedRewardBoxReminingTime with 99 and then opens
        /// slot 0. The row is rebuilt in every case, so an unfinished video still refreshes the
        /// button.
        /// </summary>
        public void OnDelayedRewardVideoWatched(bool isDone)
        {
            if (isDone && _isRewardPanelRequested == false)
            {
                Singleton<ProgressionSystem>.Instance.RemoveDelayedRewardBoxReminingTime(99f);
                OpenDelayedRewardBox();
            }

            UpdateDelayedRewardBox();
        }

        /// <summary>
        /// Reads slot 0's rarity for the popup, tagged "battle", before RemoveDelayedRewardBox(0)
        /// removes it. It sets _isRewardPanelRequested without testing it, so its callers check the
        /// flag first.
        /// </summary>
        private void OpenDelayedRewardBox()
        {
            UIOpenRewarBox uiOpenRewardBox = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIOpenRewardBox) as UIOpenRewarBox;
            uiOpenRewardBox.SetRewardBox(Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBox(0).rarity, "battle");
            Singleton<ProgressionSystem>.Instance.RemoveDelayedRewardBox(0);
            Singleton<UIMenuManager>.Instance.OnRewardBoxOpening?.Invoke();
            Singleton<ProgressionSystem>.Instance.OnTutoRewardBoxClicked?.Invoke();
            _isRewardPanelRequested = true;
        }

        /// <summary>
        /// With a video loaded, opening waits for the video callback; without one, the box opens at
        /// once as if the video were watched. With no box left, the click only plays a sound.
        /// </summary>
        public void OnInstantRewardBoxButtonClicked()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);

            if (Singleton<DataManager>.Instance.PlayerData.GetRemainingInstantRewardBox() > 0)
            {
                if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
                {
                    Singleton<JALNERIA>.Instance.ShowRewardVideo(OnInstantRewardVideoWatched, ERewardVideoType.FreeChest);
                }
                else
                {
                    OnInstantRewardVideoWatched(true);
                }
            }
        }

        /// <summary>
        /// Acts on slot 0 in the same states the button shows. Not started: starts its timer and
        /// subscribes to push notifications. Charging: plays a video to unlock now, or shows the
        /// no-internet notice. Elapsed: opens the box. With no delayed box, buys a Rare box for
        /// coins.
        /// </summary>
        public void OnDelayedRewardBoxButtonClicked()
        {
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);

            if (Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber() > 0)
            {
                // Valid is reset on every delayed-box click; only the failed purchase below sets
                // it false.
                delayedRewardBoxButtonGroup.GetComponent<ButtonBehavior>().Valid = true;
                if (Singleton<DataManager>.Instance.PlayerData.DelayedRewrdBoxOpeningIndex == -1)
                {
                    Singleton<ProgressionSystem>.Instance.StartDelayedRewardBoxTimer(0);
                    Singleton<JALNERIA>.Instance.SubscribeToPushNotification();
                }
                else if (Singleton<ProgressionSystem>.Instance.GetDelayedRewardBoxRemingTime(-1).TotalHours > 0)
                {
                    if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
                    {
                        Singleton<JALNERIA>.Instance.ShowRewardVideo(OnDelayedRewardVideoWatched, ERewardVideoType.BoxOpenDelayed);
                    }
                    else
                    {
                        Singleton<JALNERIA>.Instance.ShowNoInternet();
                        UpdateDelayedRewardBox();
                    }
                }
                else
                {
                    if (_isRewardPanelRequested == false)
                    {
                        OpenDelayedRewardBox();
                    }
                }
                // Runs after every delayed branch, so the button reflects the started timer or the
                // removed box.
                UpdateDelayedRewardBox();
            }
            else
            {
                if (_isRewardPanelRequested == false)
                {
                    // Coins are deducted before the popup opens. With 1000 coins the player keeps
                    // 250; with 600 coins the not-enough-money popup reports 150 missing.
                    int price = 750;
                    if (Singleton<DataManager>.Instance.PlayerData.GetCoins() >= price)
                    {
                        Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(-price, true);
                        UIOpenRewarBox uiOpenRewardBox = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIOpenRewardBox) as UIOpenRewarBox;
                        ERarityId rarity = ERarityId.Rare;
                        string type = "buy";
                        // The analytics call receives the negative price and the balance read
                        // after the deduction.
                        O7Analytics.RewardBox("coins", rarity.ToString(), -price, Singleton<DataManager>.Instance.PlayerData.GetCoins(), type);
                        uiOpenRewardBox.SetRewardBox(rarity, type);
                        Singleton<UIMenuManager>.Instance.OnRewardBoxOpening?.Invoke();
                        Singleton<ProgressionSystem>.Instance.OnTutoRewardBoxClicked?.Invoke();
                        _isRewardPanelRequested = true;
                        UpdateDelayedRewardBox();
                    }
                    else
                    {
                        // Marks the button invalid and returns without refreshing the row.
                        delayedRewardBoxButtonGroup.GetComponent<ButtonBehavior>().Valid = false;
                        Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                        UINotEnoughMoney uiNotEnoughMoney = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney, true) as UINotEnoughMoney;
                        uiNotEnoughMoney.MissingCoins(price - Singleton<DataManager>.Instance.PlayerData.GetCoins(), true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gives tutorial focus points: index 2 is the close button shifted by -50 on screen y,
        /// index 1 is the instant chest slot, and any other index (0 by default) is the delayed-box
        /// button.
        /// </summary>
        public Vector2 GetFocusableElement(int index = 0)
        {
            if (index == 2) { return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(closeBtn.transform.position) - new Vector2(0, 50); }
            else if (index == 1)
            {
                return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(instantRewardBoxLocator.transform.position);
            }
            else
            {
                return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(delayedRewardBoxButtonGroup.transform.position);
            }
        }

        /// <summary>
        /// Destroys the tutorial focus components added in Show, if present, so the focused element
        /// returns to normal sorting before the UIPopupLink popup opens.
        /// </summary>
        public void ShowInformationBoxChances()
        {
            if (fakeGraphicRaycaster != null) Destroy(fakeGraphicRaycaster);
            if (fakeCanvas != null) Destroy(fakeCanvas);

            Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupLink, true);
        }
    }
}
