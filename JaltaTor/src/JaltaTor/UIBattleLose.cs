/*
 * Defeat panel that offers a continue paid for by a rewarded ad, shown under a five-second
 * countdown, or else a plain defeat screen. Show first fills the coin and reward rows from
 * GameManager state. If there is an internet connection, a rewarded video is loaded and the
 * progression system allows the ad, it shows the free button and starts the countdown. Otherwise
 * ShowDefault switches to the go button and records the loss, which also happens when the
 * countdown runs out. OnContinue pauses the countdown while the ad state is requested. Hide drops
 * the countdown and the chest instance.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    #region Declaration

    /// <summary>
    /// Panel shown when a battle is lost
    /// </summary>
    public class UIBattleLose : UIPanel
    {
        #region Constants

        const string EXIT = "Exit";

        #endregion

        #region Variables

        /// <summary>
        /// Title
        /// </summary>
        public TextMeshProUGUI Title;

        /// <summary>
        /// Collection title
        /// </summary>
        public TextMeshProUGUI CollectionText;

        /// <summary>
        /// Parent UI element
        /// </summary>
        public RectTransform _uiImage;

        public GameObject FreeButton;
        public GameObject GoButton;
        public GameObject KeepPlayingPanel;
        public GameObject TimeSlider;
        public GameObject Token;
        public GameObject Box;
        public GameObject Coins;

        public TextMeshProUGUI coinAmount;

        /// <summary>
        /// Chest instance created by UpdateReward and destroyed in Hide.
        /// </summary>
        GameObject goBox;

        /// <summary>
        /// Countdown tween. When it is null, StartSlider builds a new one; otherwise StartSlider
        /// resumes it. ResetPanel and Hide set it back to null.
        /// </summary>
        private Tween slider;

        #endregion

        #region Properties

        /// <summary>
        /// Show tween definition
        /// </summary>
        protected override Tween ShowTween
        {
            get
            {
                // The scale is reset to 5% each time the tween is built. The panel then grows to
                // full size with an overshoot over 0.5 s while fading in over 0.2 s.
                _uiImage.localScale = Vector3.one * 0.05f;

                // Sequence
                Sequence sequence = DOTween.Sequence();
                sequence.Insert(0, CanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.OutQuad));
                sequence.Insert(0, _uiImage.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
                return sequence;
            }
        }

        #endregion

        #region Virtuals

        public override void ResetPanel()
        {
            base.ResetPanel();
            // Every reward row starts hidden. UpdateCoinAmount and UpdateReward turn on only the
            // rows that have something to show.
            KeepPlayingPanel.SetActive(false);
            Token.SetActive(false);
            Box.SetActive(false);
            Coins.SetActive(false);
            slider = null;
        }

        private void UpdateCoinAmount()
        {
            var coin = Singleton<GameManager>.Instance.CoinsGainInBattle;
            // With zero coins gained, the coin row and the keep-playing panel stay as ResetPanel
            // left them.
            if (coin > 0)
            {
                KeepPlayingPanel.SetActive(true);
                Coins.SetActive(true);
                coinAmount.text = coin.ToString();
            }

        }

        public void UpdateReward()
        {
            var data = Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase();
            if (Singleton<GameManager>.Instance.BattleState.CurrenciesGained.Count > 0)
            {
                KeepPlayingPanel.SetActive(true);
                // Only the first gained currency is shown; any further entries are not displayed.
                SpecialCurrenciesData SCdata = data.GetSpecialCurrency(Singleton<GameManager>.Instance.BattleState.CurrenciesGained[0]);
                Token.transform.GetComponent<Image>().sprite = SCdata.currencieImage;
                Token.SetActive(true);
           
            }
            if (Singleton<GameManager>.Instance.RaccoonBoxGained.Count > 0)
            {
                KeepPlayingPanel.SetActive(true);
                Box.SetActive(true);
                // The first box id is cast to ERarityId to choose the chest prefab, which is
                // instantiated under Box's first child.
                goBox = Instantiate(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().GetRewardBoxRarity((ERarityId)Singleton<GameManager>.Instance.RaccoonBoxGained[0]).chestPrefab, Box.transform.GetChild(0));
            }
        }

        public void StartSlider()
        {
            if (slider == null)
            {
                TimeSlider.GetComponent<Slider>().value = 1;
                // The value falls linearly from 1 to 0 over 5 s. When it finishes, ShowDefault
                // switches to the no-ad layout.
                slider = TimeSlider.GetComponent<Slider>().DOValue(0f, 5f).SetEase(Ease.Linear).OnComplete(ShowDefault).Play();
            }
            else
            {
                // An existing tween, such as one paused by OnContinue, continues from where it
                // stopped.
                slider.Play();
            }

        }


        public override void Show()
        {
            base.Show();
            UpdateCoinAmount();
            UpdateReward();
            // The ad offer needs all three checks to pass. If any one fails, the panel goes
            // straight to the default layout.
            if (Singleton<JALNERIA>.Instance.IsInternetConnectionAvailable() && Singleton<JALNERIA>.Instance.IsRewardedVideoLoaded()
                && Singleton<ProgressionSystem>.Instance.CanShowAd(ERewardVideoType.ContinueBattle))
            {
                Title.text = Localization.Instance.GetTranslationText("GAME_BATTLE_LOSE_DEFEAT");
                CollectionText.text = Localization.Instance.GetTranslationText("GAME_BATTLE_LOSE_KEEP");
                FreeButton.SetActive(true);
                GoButton.SetActive(false);

                TimeSlider.SetActive(true);

                StartSlider();
            }
            else
            {
                ShowDefault();
            }

        }

        public override void Hide()
        {
            JALNERIA.Log("*** AD - Hide battle lose");
            base.Hide();
            Singleton<SoundManager>.Instance.UnPauseAllSound();
            // Clearing the reference makes the next Show build a new five-second countdown.
            slider = null;
            if (goBox != null)
            {
                Destroy(goBox);
            }
        }

        #endregion

        #region Public methods

        public void OnContinue()
        {
            JALNERIA.Log("*** AD - On Continue -> slider paused");
            // Expects the countdown created by StartSlider. Pausing it keeps ShowDefault from
            // firing while the ad state runs.
            slider.Pause();
            Singleton<UIGameManager>.Instance.OnWatchAdStateRequested?.Invoke();


        }

        public void ShowDefault()
        {
            JALNERIA.Log("*** AD - In show default");
            Title.text = Localization.Instance.GetTranslationText("GAME_BATTLE_LOSE_DEFEAT_NO_AD");
            CollectionText.text = Localization.Instance.GetTranslationText("GAME_BATTLE_LOSE_YOULOST");
            FreeButton.SetActive(false);
            GoButton.SetActive(true);

            TimeSlider.SetActive(false);
            // Reaching this layout records the battle as "lose" in analytics, whether the
            // countdown ran out or Show came here directly.
            Singleton<AnalyticsBattleRecorderManager>.Instance.EndBattle("lose");
        }

        /// <summary>
        /// On the next battle was requester
        /// </summary>
        public void NextBattle()
        {
            Singleton<UIGameManager>.Instance.OnNextBattleStateRequested?.Invoke();
        }

        /// <summary>
        /// On the exit battle state was requested
        /// </summary>
        public void Exit()
        {
            Close();
        }

        #endregion
    }
    #endregion
}
