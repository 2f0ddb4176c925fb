/*
 * Runs the victory panel. Show first makes every button active and interactable again, then fills
 * the coin text, the token, the box preview, the box-button state and the builder toggle from the
 * battle results in GameManager and ProgressionSystem. After that, the current battle and UI
 * tutorial steps may hide the rewards or disable or remove buttons. The button handlers raise
 * UIGameManager state requests and play UI sounds. A chest model is spawned into one of two
 * preview slots while the panel is up, and Hide destroys it. Opening a box past the normal limit
 * goes through a rewarded video, whose completion callback swaps Open for OneBox and shows the
 * box-opening popup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    #region Declaration
    /// <summary>
    /// Panel shown when a battle is won
    /// </summary>
    ///
    public class UIBattleWin : UIPanel, IFocusable
    {
        /// <summary>
        /// ShowTween sets this to 5% scale on every show and tweens it back to full size.
        /// </summary>
        public RectTransform _uiImage;
        public TextMeshProUGUI coinAmount;
        public GameObject Rewards;
        public GameObject Token;
        public GameObject Box;
        public GameObject ExtraReward;
        public GameObject CloseBtn;
        public GameObject GoBtn;
        public GameObject BoxesBtn;
        public GameObject Empty;
        public GameObject OneBox;
        public GameObject Open;
        public GameObject BuildBtn;

        public GameObject builderOn;
        public GameObject builderOff;

        /// <summary>
        /// Holds the chest spawned by the latest UpdateReward that had a gained box; Hide destroys
        /// it.
        /// </summary>
        public GameObject box;

        /// <summary>
        /// boxImg is the normal preview slot and boxImg2 the tinted one used once no further box
        /// can be gained; the chest is spawned under the first child of whichever slot is used.
        /// </summary>
        public GameObject boxImg;
        public GameObject boxImg2;
        /// <summary>
        /// The scale is reset inside the getter, so every tween built from it starts from the small
        /// size again.
        /// </summary>
        protected override Tween ShowTween
        {
            get
            {
                _uiImage.localScale = Vector3.one * 0.05f;

                // Sequence
                Sequence sequence = DOTween.Sequence();
                // The 0.2 s fade and the 0.5 s OutBack scale both start at time 0, so the whole
                // show lasts 0.5 s.
                sequence.Insert(0, CanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.OutQuad));
                sequence.Insert(0, _uiImage.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
                return sequence;
            }
        }
        /// <summary>
        /// Re-enables and re-shows every button first, because the tutorial blocks below may have
        /// disabled or removed them on an earlier show.
        /// </summary>
        public override void Show()
        {
            base.Show();
            BuildBtn.SetActive(true);
            BoxesBtn.SetActive(true);
            GoBtn.SetActive(true);
            CloseBtn.SetActive(true);

            //Possible to disable button thanks to PanelIntractable
            builderOn.GetComponent<ButtonBehavior>().SetInteractable(true);
            builderOff.GetComponent<ButtonBehavior>().SetInteractable(true);
            // Empty, OneBox and Open are the three mutually exclusive box-button states that
            // UpdateReward chooses between.
            Empty.GetComponent<ButtonBehavior>().SetInteractable(true);
            OneBox.GetComponent<ButtonBehavior>().SetInteractable(true);
            Open.GetComponent<ButtonBehavior>().SetInteractable(true);
            GoBtn.GetComponent<ButtonBehavior>().SetInteractable(true);
            CloseBtn.GetComponent<ButtonBehavior>().SetInteractable(true);

            // Resets the Go label tint, which the tutorial may have set to the disabled color.
            GoBtn.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = GoBtn.GetComponent<Button>().colors.normalColor;

            // The coin count is shown even when it is zero; for example, 12 coins display as "+
            // 12".
            UpdateCoinAmount();
            // UpdateReward must come before the tutorial checks, because they hide Rewards after
            // it is shown.
            UpdateReward();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UILevelCompletePanel);
     
            // During the battle tutorial, rewards are hidden when the step allows neither reward,
            // or allows only boxes and none was gained.
            if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted())
            {
                // These checks run only when a TutoManager exists and the battle tutorial is not
                // completed.
                if(Singleton<TutoManager>.Instance.IsBtsValid())
                {
                    if (!Singleton<TutoManager>.Instance.CurrentBattleStep().CanGetBoxes && !Singleton<TutoManager>.Instance.CurrentBattleStep().CanGetToken)
                    {
                        Rewards.SetActive(false);
                    }
                    else if (!Singleton<TutoManager>.Instance.CurrentBattleStep().CanGetToken && Singleton<TutoManager>.Instance.CurrentBattleStep().CanGetBoxes && Singleton<GameManager>.Instance.RaccoonBoxGained.Count == 0)
                    {
                        // With boxes allowed and tokens not, Rewards is hidden only when no box
                        // was gained; with one box gained, it stays as UpdateReward set it.
                        Rewards.SetActive(false);
                    }
                }
               
            }

            // UI tutorial steps can make a button non-interactive or remove it entirely.
            if (Singleton<TutoManager>.IsInstantiated && !Singleton<ProgressionSystem>.Instance.IsBattleUITutoCompleted())
            {
                // This block is independent of the battle tutorial block above, so both can change
                // the same show.
                if (Singleton<TutoManager>.Instance.IsBtsUIValid())
                {
                    //Can block a specific button
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().DisableBuildBtn)
                    {
                        builderOn.GetComponent<ButtonBehavior>().SetInteractable(false);
                        builderOff.GetComponent<ButtonBehavior>().SetInteractable(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().DisableBoxBtn)
                    {
                        Empty.GetComponent<ButtonBehavior>().SetInteractable(false);
                        OneBox.GetComponent<ButtonBehavior>().SetInteractable(false);
                        Open.GetComponent<ButtonBehavior>().SetInteractable(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().DisableGoBtn)
                    {
                        GoBtn.GetComponent<ButtonBehavior>().SetInteractable(false);
                        // The label keeps this disabled tint until the next Show restores the
                        // normal color.
                        GoBtn.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = ButtonBehavior.DisableColor;

                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().DisableCloseBtn)
                    {
                        CloseBtn.GetComponent<ButtonBehavior>().SetInteractable(false);
                    }

                    //Can remove a specific button
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().RemoveCloseBtn)
                    {
                        CloseBtn.SetActive(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().RemoveBuildBtn)
                    {
                        BuildBtn.SetActive(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().RemoveBoxBtn)
                    {
                        BoxesBtn.SetActive(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().RemoveGoBtn)
                    {
                        GoBtn.SetActive(false);
                    }
                    if (Singleton<TutoManager>.Instance.CurrentBattleUIStep().RemoveCloseBtn)
                    {
                        CloseBtn.SetActive(false);
                    }
                }
            }

        }

        /// <summary>
        /// Hides all reward and box-state blocks so that only the current battle's state is shown.
        /// </summary>
        public override void ResetPanel()
        {
            base.ResetPanel();
            Token.SetActive(false);
            Box.SetActive(false);
            ExtraReward.SetActive(false);
            OneBox.SetActive(false);
            Open.SetActive(false);
            Empty.SetActive(false);
            Rewards.SetActive(false);
            
        }

        private void UpdateCoinAmount()
        {
            var coin = Singleton<GameManager>.Instance.CoinsGainInBattle;
            // The count is joined to the "+ " prefix without any formatting.
            coinAmount.text = "+ " + coin;
        }

        public void UpdateReward()
        {
            // Rewards starts hidden and is turned on only by a gained currency or a gained box.
            Rewards.SetActive(false);
            var data = Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase();
            if (Singleton<GameManager>.Instance.BattleState.CurrenciesGained.Count > 0)
            {
                // Only the first gained currency is shown; its image goes on Token's first child.
                SpecialCurrenciesData SCdata = data.GetSpecialCurrency(Singleton<GameManager>.Instance.BattleState.CurrenciesGained[0]);
                Token.transform.GetChild(0).GetComponent<Image>().sprite = SCdata.currencieImage;
                Token.SetActive(true);
                Rewards.SetActive(true);
            }

            // Exactly one box-button state is shown: Open (an ad can give a box when the normal
            // limit is reached), OneBox (a box is available now or waiting), or Empty.
            if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded() && !Singleton<ProgressionSystem>.Instance.CanGetAnotherRewardBox() && Singleton<GameManager>.Instance.RaccoonBoxGained.Count > 0)
            {
                // Open needs all three: a loaded video, the box limit reached and at least one box
                // gained this battle.
                Open.SetActive(true);
            }
            else if (Singleton<GameManager>.Instance.RaccoonBoxGained.Count > 0 || Singleton<ProgressionSystem>.Instance.IsAnyDelayedRewardBoxNew())
            {
                // OneBox can also show with no box gained, when a delayed reward box is new. For
                // example, no box gained, a video loaded and a new delayed box leads here.
                OneBox.SetActive(true);
            }
            else
            {
                Empty.SetActive(true);
            }
            
            if (Singleton<GameManager>.Instance.RaccoonBoxGained.Count > 0)
            {
                Rewards.SetActive(true);
                

                // Within the limit, the box is shown normally; past it, the tinted copy in boxImg2
                // is shown instead.
                if (Singleton<ProgressionSystem>.Instance.CanGetAnotherRewardBox())
                {
                    // The chest prefab is looked up by the rarity of the first gained box.
                    box = Singleton<ObjectSpawner>.Instance.Spawn(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity((ERarityId)Singleton<GameManager>.Instance.RaccoonBoxGained[0]).chestPrefab, boxImg.transform.GetChild(0));
                    boxImg.SetActive(true);
                    boxImg2.SetActive(false);
                  
                }
                else
                {
                    boxImg.SetActive(false);
                    box = Singleton<ObjectSpawner>.Instance.Spawn(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity((ERarityId)Singleton<GameManager>.Instance.RaccoonBoxGained[0]).chestPrefab, boxImg2.transform.GetChild(0));
                    foreach (SkinnedMeshRenderer sk in box.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        // Setting .material gives each renderer its own material instance, so the
                        // tint does not change the shared prefab material.
                        sk.material.SetColor("_Color", new Color32(0, 186, 255, 107));
                    }
                    boxImg2.SetActive(true);
                }
                
                Box.SetActive(true);

            }
            
            // Called on every reward update, so the builder button always matches the current
            // build possibility.
            ToogleBuilderButton(Singleton<ProgressionSystem>.Instance.IsABuildPossible());
        }

        /// <summary>
        /// Exactly one of the two builder buttons is active after this call.
        /// </summary>
        public void ToogleBuilderButton(bool active)
        {
            builderOn.SetActive(active);
            builderOff.SetActive(!active);
        }

        #region Public methods

        /// <summary>
        /// Like OnBackToMainMenu, this plays the click sound and then calls StopAllSound;
        /// OnOpenCages and OnBoxes leave other sounds playing.
        /// </summary>
        public void OnNextFightButton()
        {
            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested?.Invoke();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<SoundManager>.Instance.StopAllSound();
        }

        public void OnOpenCages()
        {
            Singleton<UIGameManager>.Instance.OnBuilderStateRequested?.Invoke();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
        }

        public void OnBoxes()
        {
            Singleton<UIGameManager>.Instance.OnOpenBoxesStateRequested?.Invoke();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
        }

        public override void Hide()
        {
            base.Hide();
            // The field still holds the reference after Destroy; only a later spawn in
            // UpdateReward replaces it.
            if (box != null)
            {
                Destroy(box);
            }
        }

        /// <summary>
        /// Acts only on a completed ad. It opens the most recently gained box, using the last
        /// index; an empty list would throw here.
        /// </summary>
        private void OnAdVideoWached(bool completed)
        {
            // Reached through the callback that OnOpenBox passes to ShowRewardVideo.
            if (completed)
            {
                Open.SetActive(false);
                OneBox.SetActive(true);
                // The popup is shown before SetRewardBox is called on it. For example,
                // RaccoonBoxGained [2, 4] sends rarity 4 with the source "video".
                Singleton<UIGameManager>.Instance.ShowAsPopup(EGamePanelID.UIOpenRewardBox);
                (Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIOpenRewardBox) as UIOpenRewarBox).SetRewardBox((ERarityId)Singleton<GameManager>.Instance.RaccoonBoxGained[Singleton<GameManager>.Instance.RaccoonBoxGained.Count - 1],"video");
            }
        }

        /// <summary>
        /// Without a loaded video, it shows the no-internet notice and rebuilds the panel through
        /// Show.
        /// </summary>
        public void OnOpenBox()
        {
            if (Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded())
            {
                // OnAdVideoWached receives the completion flag when the video finishes.
                Singleton<JALNERIA>.Instance.ShowRewardVideo(OnAdVideoWached, ERewardVideoType.VictoryOpenGiftBox, 1L);
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            }
            else
            {
                Singleton<JALNERIA>.Instance.ShowNoInternet();
                // Show re-runs UpdateReward, which cannot pick the Open state again while no video
                // is loaded.
                Show();
            }

        }

        public void OnBackToMainMenu()
        {
            Singleton<UIGameManager>.Instance.OnBackToMenuStateRequested?.Invoke();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<SoundManager>.Instance.StopAllSound();
        }

        /// <summary>
        /// Index 1 is Build, 2 is Boxes, 3 is Close (raised 50 px), and any other value is Go.
        /// </summary>
        public Vector2 GetFocusableElement(int i = 0)
        {
            // The default index 0 falls through to Go. For index 3, a Close point of (300, 900)
            // returns (300, 850).
            if (i == 3)
            {
                return (Singleton<ScreenInformation>.Instance.WorldToScreenPoint(CloseBtn.transform.position)) - new Vector2(0, 50);
            }
            if (i == 2)
            {
                return (Singleton<ScreenInformation>.Instance.WorldToScreenPoint(BoxesBtn.transform.position));
            }
            if (i == 1)
            {
                return (Singleton<ScreenInformation>.Instance.WorldToScreenPoint(BuildBtn.transform.position));
            }
            return (Singleton<ScreenInformation>.Instance.WorldToScreenPoint(GoBtn.transform.position));
        }

        #endregion
    }
    #endregion
}
