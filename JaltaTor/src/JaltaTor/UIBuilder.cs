/*
 * Drives the builder panel that lists cage and house upgrades for a region. Show rebuilds one
 * BuilderHouseButton row per house of the current region through Init and wires each row's buttons
 * to the coin or rewarded-video upgrade handlers. During an unfinished menu tutorial, Show also
 * lifts one target above the rest of the UI. The show and hide tweens each run, in parallel, a
 * fade, a BuildingCarouselManager tween on CameraMenuManager's follow transform, and a slide of
 * the right-side group relative to the position saved in Awake. Hide stops house twinkle tweens
 * before handing over to the base panel, and GetFocusableElement gives tutorial code screen points
 * for the same targets.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

namespace JaltaTor
{
    public class UIBuilder : UIPanel, IFocusable
    {
        public GameObject closeBtn;
        public VerticalLayoutGroup progressionContainer;
        public BuilderCageButton cageProgression;
        public BuilderHouseButton houseProgretionPrefab;

        public GameObject rightSideGroup;

        public Image regionIcon;
        public TextMeshProUGUI regionText;

        /// <summary>
        /// One row per house of the current region, in house order, so a row's list index is also
        /// the house index passed to the handlers and to GetHouseConstructionSpots. Stays null
        /// until the first Init.
        /// </summary>
        private List<BuilderHouseButton> housesProgression = null;

        /// <summary>
        /// Resting local position of rightSideGroup, captured in Awake. It is the on-screen target
        /// for ShowTween and the base for the off-screen point 1150 units further along x.
        /// </summary>
        private Vector3 sideOriginePos;

        /// <summary>
        /// Reading this getter has a side effect: it snaps rightSideGroup off screen before
        /// building the sequence. The fade, the carousel tween and the slide all start at time 0,
        /// so the sequence lasts as long as the longest of them.
        /// </summary>
        protected override Tween ShowTween
        {
            get
            {
                float timeToShow = Singleton<BuildingCarouselManager>.Instance.timeToShow;
                // Fades only the missing alpha. With alpha 0.4 and FadeTime 0.5, showTime is 0.6 ×
                // 0.5 = 0.3 seconds, and an already opaque panel gets 0.
                float showTime = (1f - _canvasGroup.alpha) * FadeTime;

                rightSideGroup.transform.localPosition = new Vector3(sideOriginePos.x + 1150, sideOriginePos.y, sideOriginePos.z);

                Sequence showSequence = DOTween.Sequence();
                showSequence.Insert(0f, _canvasGroup.DOFade(1f, showTime).SetEase(FadeEase));
                showSequence.Join(Singleton<BuildingCarouselManager>.Instance.DecaleUIBuilder(Singleton<CameraMenuManager>.Instance.customTranformFollow, true, timeToShow));
                showSequence.Join(DOTween.To(() => rightSideGroup.transform.localPosition, x => rightSideGroup.transform.localPosition = x, sideOriginePos, timeToShow));
                return showSequence;
            }
        }

        /// <summary>
        /// Mirror of ShowTween: it slides out to x + 1150, runs the carousel tween with false, and
        /// fades to 0, all starting together.
        /// </summary>
        protected override Tween HideTween
        {
            get
            {
                // Scales with the current alpha. Alpha 1 with FadeTime 0.5 gives 0.5 seconds, and
                // an already transparent panel gets 0.
                float hideTime = _canvasGroup.alpha * FadeTime;
                float timeToShow = Singleton<BuildingCarouselManager>.Instance.timeToShow;

                Sequence hideSequence = DOTween.Sequence();
                hideSequence.Insert(0f, DOTween.To(() => rightSideGroup.transform.localPosition, x => rightSideGroup.transform.localPosition = x, new Vector3(sideOriginePos.x + 1150, sideOriginePos.y, sideOriginePos.z), timeToShow));
                hideSequence.Join(Singleton<BuildingCarouselManager>.Instance.DecaleUIBuilder(Singleton<CameraMenuManager>.Instance.customTranformFollow, false, timeToShow));
                hideSequence.Join(_canvasGroup.DOFade(0f, hideTime).SetEase(FadeEase));
                return hideSequence;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Captured after base.Awake and before any tween has moved the group, so it holds the
            // layout position.
            sideOriginePos = rightSideGroup.transform.localPosition;
        }

        /// <summary>
        /// Init runs after base.Show on every call, so the rows always reflect current data. The
        /// cage row is re-enabled here because a tutorial step may have hidden it on an earlier
        /// Show.
        /// </summary>
        public override void Show() //Load progression data
        {
            base.Show();

            Init();
            cageProgression.gameObject.SetActive(true);
            // Tutorial focus applies only while the menu tutorial is incomplete and TutoManager
            // reports a valid step. The flags are tested in the order house, cage, close, so only
            // the first one set takes effect.
            if(!Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted() && Singleton<TutoManager>.Instance.IsMtsUIValid())
            {
                MenuUITutoStep step = Singleton<TutoManager>.Instance.CurrentMenuUIStep();
                if (step.FocusOnHouseProgression)
                {
                    // The focus canvas goes on row 0 whenever there is at least one row.
                    if (housesProgression.Count > 0)
                    {
                        // A nested Canvas with overrideSorting draws this button at sorting order
                        // 1 on the UI layer, apart from its parent canvas. The added
                        // GraphicRaycaster lets the button keep receiving clicks on its own
                        // canvas.
                        fakeCanvas = housesProgression[0].unlockButton.gameObject.AddComponent<Canvas>();
                        fakeGraphicRaycaster = housesProgression[0].unlockButton.gameObject.AddComponent<GraphicRaycaster>();
                        fakeCanvas.enabled = true;
                        fakeCanvas.overrideSorting = true;
                        fakeCanvas.sortingLayerName = "UI";
                        fakeCanvas.sortingOrder = 1;

                        fakeGraphicRaycaster.enabled = true;
                    }
                }
                else if (step.FocusOnCageProgression)
                {
                    // Same lift as the house branch, applied to the cage row's unlock button.
                    fakeCanvas = cageProgression.unlockButton.gameObject.AddComponent<Canvas>();
                    fakeGraphicRaycaster = cageProgression.unlockButton.gameObject.AddComponent<GraphicRaycaster>();
                    fakeCanvas.enabled = true;
                    fakeCanvas.overrideSorting = true;
                    fakeCanvas.sortingLayerName = "UI";
                    fakeCanvas.sortingOrder = 1;

                    fakeGraphicRaycaster.enabled = true;
                }
                else if (step.FocusOnCloseBtn)
                {
                    fakeCanvas = closeBtn.AddComponent<Canvas>();
                    fakeGraphicRaycaster = closeBtn.AddComponent<GraphicRaycaster>();
                    fakeCanvas.enabled = true;
                    fakeCanvas.overrideSorting = true;
                    fakeCanvas.sortingLayerName = "UI";
                    fakeCanvas.sortingOrder = 1;

                    fakeGraphicRaycaster.enabled = true;
                }
                // Checked separately from the focus flags and after the SetActive(true) above, so
                // a step can hide the cage row whatever it focuses on.
                if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().RemoveCageProgression)
                    cageProgression.gameObject.SetActive(false);
            }
            
        }

        public override void Hide()
        {

            // HideTween reads timeToShow, so any hide tween built after this line slides and runs
            // the carousel tween over 0.5 seconds.
            Singleton<BuildingCarouselManager>.Instance.timeToShow = 0.5f;

            // Only rows with a running twinkle are touched. The tween is killed and cleared, and
            // the house construction spot at the same index has _LerpBlend set back to 0 on its
            // material.
            for(int i = 0; i < housesProgression.Count; i++)
            {
                if (housesProgression[i].twinkleTween != null)
                {
                    housesProgression[i].twinkleTween.Kill();
                    housesProgression[i].twinkleTween = null;
                    Singleton<BuildingCarouselManager>.Instance.GetHouseConstructionSpots(i).houseRef.GetComponent<MeshRenderer>().material.SetFloat("_LerpBlend", 0f);
                }
            }

            base.Hide();
        }

        /// <summary>
        /// The header uses the region at the carousel's _currentRegionIndex, looked up again by Id,
        /// while the rows come from MemoryData.GetCurrentRegion.
        /// </summary>
        private void Init()
        {
            int idx = Singleton<BuildingCarouselManager>.Instance._currentRegionIndex;
            string regionSel = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetRegionAtIndex(idx).Id;
            DataRegion regSel = Singleton<DataManager>.Instance.MemoryData.GetRegion(regionSel);

            regionText.text = Localization.Instance.GetTranslationText(regSel.NameLocalisationKey);
            regionIcon.sprite = regSel.regionIcon;

            cageProgression.Init();

            // Rows from an earlier Init are destroyed and the list is cleared, so repeated calls
            // to Show never stack duplicate rows.
            if (housesProgression != null)
            {
                for (int i = 0; i < housesProgression.Count; i++)
                    Destroy(housesProgression[i].gameObject);

                housesProgression.Clear();
            }
            else
                housesProgression = new List<BuilderHouseButton>();



            DataRegion current = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
            for (int i = 0; i < current.housesList.Count; i++)
            {
                housesProgression.Add(Instantiate(houseProgretionPrefab, progressionContainer.transform));
                // Puts row i at child index i of the container, so house rows sit first, in house
                // order, ahead of any other children.
                housesProgression[i].transform.SetSiblingIndex(i);
                housesProgression[i].Init(i);

                // A per-iteration copy for the lambdas. C# shares one i across the whole for loop,
                // so capturing i directly would give every listener the final value,
                // current.housesList.Count.
                int temp = i;
                housesProgression[i].unlockButton.onClick.AddListener(()=> OnHouseUpgradePressed(temp));
                // Both the normal button and the not-enough-money button go to the coin handler,
                // which chooses between the upgrade and the missing-coins popup.
                housesProgression[i].notEnoughtButton.onClick.AddListener(() => OnHouseUpgradePressed(temp));
                housesProgression[i].adUnlockButton.onClick.AddListener(() => OnAdHouseUpgradePressed(temp));
            }

            RegisterAllButtons();
        }

        /// <summary>
        /// Key path for cages: snapshot the keys and try UnlockCage. On success it refreshes the
        /// row, sets the carousel target, sends analytics and fires the unlock event; on failure it
        /// plays the fail sound and opens the missing-keys popup.
        /// </summary>
        public void OnCageUnlockPressed()
        {
            int memorykeys = Singleton<DataManager>.Instance.PlayerData.GetKeys();
            if (Singleton<ProgressionSystem>.Instance.UnlockCage())
            {
                DataRegion current = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
                string selRegion = Singleton<DataManager>.Instance.PlayerData.GetRegionSelected();

                // Index of the newest unlocked cage, kept inside the preset's list. With 3 cages
                // unlocked and 5 in cageList it is Clamp(2, 0, 4) = 2; with none unlocked, -1
                // clamps to 0.
                Singleton<BuildingCarouselManager>.Instance.lastCageToUnlock = Mathf.Clamp(Singleton<DataManager>.Instance.PlayerData.GetNbCagesUnlockedInRegion(selRegion) - 1, 0, Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList.Count - 1);

                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);
                cageProgression.UpdateProgression();
                cageProgression.unlockButton.GetComponent<ButtonBehavior>().Valid = true;

                DataRegion regSel = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
                int cageIndex = Singleton<ProgressionSystem>.Instance.GetCompletedCage();
                // The completed count is one past the id number. Three completed cages give the id
                // Cage2, and with 5 cages in the region maxCage = 5 - 3 = 2 left.
                string cageId = "Cage" + (cageIndex - 1);
                string regionSelId = regSel.Id;
                int maxCage = regSel.cages.Count - cageIndex ;
                string nextRegion = "null";
                if (Singleton<ProgressionSystem>.Instance.IsRegionReconstructionCompleted())
                {
                    nextRegion = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetNextRegionName(Singleton<DataManager>.Instance.PlayerData.GetRegionSelected());
                }

                // The third argument is keys after minus keys before UnlockCage, so 10 before and
                // 7 after logs -3.
                O7Analytics.Building("keys", cageId, Singleton<DataManager>.Instance.PlayerData.GetKeys() - memorykeys, Singleton<DataManager>.Instance.PlayerData.GetKeys(), regionSelId);
                O7Analytics.Building(regionSelId, cageId, maxCage, nextRegion);
                // The unlock event fires only while the completed count does not exceed the number
                // of cages in the current preset.
                if (Singleton<ProgressionSystem>.Instance.GetCompletedCage() <= Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.cageList.Count)
                    Singleton<UIMenuManager>.Instance.OnCageUnlockRequested?.Invoke();
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                cageProgression.unlockButton.GetComponent<ButtonBehavior>().Valid = false;
                UINotEnoughMoney ui = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney) as UINotEnoughMoney;
                // The amount shown is the cost minus the keys held: a cost of 12 with 5 keys shows
                // 7.
                ui.MissingKeys(Singleton<ProgressionSystem>.Instance.GetNextCageKeyCost() - Singleton<DataManager>.Instance.PlayerData.GetKeys(), true);
            }
        }

        /// <summary>
        /// Rewarded-video callback for a house upgrade; nothing happens unless the video reports
        /// completion. Unlike the coin path, it sends only the progress Building event and logs no
        /// currency change.
        /// </summary>
        private void OnHouseUprgadeVideoWatched(bool a_completed, int a_houseIndex)
        {
            if(a_completed)
            {
                // PlayerData records the upgrade before the row is refreshed, as in the coin path
                // where ProgressionSystem upgrades first.
                Singleton<DataManager>.Instance.PlayerData.UpgradeHouseInRegion(Singleton<DataManager>.Instance.PlayerData.GetRegionSelected(), a_houseIndex);
                housesProgression[a_houseIndex].UpdateProgression();
                DataRegion regSel = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
                int hstIndex = Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(a_houseIndex);
                // House 1 with 2 completed upgrades gives the id house1_1. maxHst counts the
                // upgrades still left in that house's houseUpgades.
                string hstId = "house" + a_houseIndex + "_" + (hstIndex - 1);
                string regionSelId = regSel.Id;
                int maxHst = regSel.housesList[a_houseIndex].houseUpgades.Count - hstIndex;
                string nextRegion = "null";
                if (Singleton<ProgressionSystem>.Instance.IsRegionReconstructionCompleted())
                {
                    nextRegion = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetNextRegionName(Singleton<DataManager>.Instance.PlayerData.GetRegionSelected());
                }
                O7Analytics.Building(regionSelId, hstId, maxHst, nextRegion);

                if (Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(a_houseIndex) <= Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.houseList.Count)
                    Singleton<UIMenuManager>.Instance.OnHouseUpgradedRequested?.Invoke(a_houseIndex);
            }
        }

        /// <summary>
        /// Valid is set right after the video is requested, before its callback runs. With no video
        /// loaded, the no-internet message shows and Show runs again, which rebuilds every row
        /// through Init.
        /// </summary>
        public void OnAdHouseUpgradePressed(int a_houseIndex)
        {
            if(Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
            {
                Singleton<JALNERIA>.Instance.ShowRewardVideo((bool completed) =>
                {
                    OnHouseUprgadeVideoWatched(completed, a_houseIndex);
                }, ERewardVideoType.BuildingUpgrade);
                housesProgression[a_houseIndex].adUnlockButton.GetComponent<ButtonBehavior>().Valid = true;
            }
            else
            {
                Singleton<JALNERIA>.Instance.ShowNoInternet();
                Show();
            }
        }

        /// <summary>
        /// Shared by a row's unlock and not-enough buttons. It follows the same flow as
        /// OnCageUnlockPressed, with coins in place of keys and the house index selecting the row
        /// and the analytics ids.
        /// </summary>
        private void OnHouseUpgradePressed(int houseIndex)
        {
            int memorycoins = Singleton<DataManager>.Instance.PlayerData.GetCoins();
            if (Singleton<ProgressionSystem>.Instance.UpgradeHouse(houseIndex))
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);
                housesProgression[houseIndex].UpdateProgression();
                housesProgression[houseIndex].unlockButton.GetComponent<ButtonBehavior>().Valid = true;
                DataRegion regSel = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
                int hstIndex = Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(houseIndex);
                string hstId = "house" + houseIndex + "_" + (hstIndex - 1);
                string regionSelId = regSel.Id;
                int maxHst = regSel.housesList[houseIndex].houseUpgades.Count - hstIndex;
                string nextRegion = "null";
                if (Singleton<ProgressionSystem>.Instance.IsRegionReconstructionCompleted())
                {
                    nextRegion = Singleton<DataManager>.Instance.MemoryData.GetRegionDatabase().GetNextRegionName(Singleton<DataManager>.Instance.PlayerData.GetRegionSelected());
                }
                O7Analytics.Building("coins", hstId, Singleton<DataManager>.Instance.PlayerData.GetCoins() - memorycoins, Singleton<DataManager>.Instance.PlayerData.GetCoins(), regionSelId);
                O7Analytics.Building(regionSelId, hstId, maxHst, nextRegion);
                if (Singleton<ProgressionSystem>.Instance.GetCompletedHouseUpgrade(houseIndex) <= Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.houseList.Count)
                    Singleton<UIMenuManager>.Instance.OnHouseUpgradedRequested?.Invoke(houseIndex);
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                housesProgression[houseIndex].unlockButton.GetComponent<ButtonBehavior>().Valid = false;
                UINotEnoughMoney ui = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney) as UINotEnoughMoney;
                // Missing coins are the next upgrade cost for this house minus the coins held, so
                // a cost of 300 with 120 coins shows 180.
                ui.MissingCoins(Singleton<ProgressionSystem>.Instance.GetNextHouseUpgradeCoinCost(houseIndex) - Singleton<DataManager>.Instance.PlayerData.GetCoins(), true);
            }
        }

        /// <summary>
        /// Index 2 is the close button and 1 the cage unlock button. Any other value, including the
        /// default 0, gives the first house row's unlock button, matching the three focus targets
        /// lifted in Show.
        /// </summary>
        public Vector2 GetFocusableElement(int i = 0)
        {
            if (i == 2)
                return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(closeBtn.transform.position);
            else
            {
                if(i == 1)
                {
                    return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(cageProgression.unlockButton.transform.position);
                }
                else
                {
                    if (housesProgression.Count > 0)
                    {
                        return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(housesProgression[0].unlockButton.transform.position);
                    }
                    else
                    {
                        // With no rows there is nothing to point at, so the error is logged and
                        // Vector2.zero is returned.
                        JALNERIA.LogError("GetFocus With no house progression");
                        return Vector2.zero;
                    }
                }
            }
        }
    }
}
