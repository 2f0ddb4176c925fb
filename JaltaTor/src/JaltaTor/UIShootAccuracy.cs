/*
 * After a shot, shows an accuracy message picked by ProjectileManager's shot type, then plays a
 * coin reward. A counter ticks down while coin sprites fly from baseCoinTransform to the battle
 * coin panel, and GameManager's battle coin total rises one coin at a time. The calls must come in
 * order. ResetPanel caches the coin panel's screen position as the flight target. CreateSequence
 * starts an empty sequence that hides the panel when it completes. Each AppendShootAccuracy adds
 * one shot's events at the nextTime offset, and Play runs it. Callers poll IsSequenceEnded.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;

namespace JaltaTor
{
    public class UIShootAccuracy: UIPanel
    {
        public float tokenScaleToAchieve = 1;
        public float timeTokenScaleToAchieve = 0.5f;
        public float boxScaleToAchieve = 1.3f;
        public float timeBoxScaleToAchieve = 0.5f;
        private Vector2 storedAnchoredPosition = Vector2.zero;
        private Vector2 storedmessagePosition = Vector2.zero;

        public List<ShootAccuracyText> greenMessage;
        public List<ShootAccuracyText> orangeMessage;
        public List<ShootAccuracyText> purpleMessage;

        private ShootAccuracyText shownMessage;

        public GameObject Message;

        public GameObject CoinGain;
        public List<RectTransform> coinsDrop;
        
        [SerializeField]
        private RectTransform baseCoinTransform;
        /// <summary>
        /// This is the start time, within mySequence, for the next appended shot. CreateSequence
        /// resets it to 0, and each append adds 1.25s.
        /// </summary>
        private float nextTime = 0;

        private int coinsGained;

        public TextMeshProUGUI coinAmount;

        /// <summary>
        /// AppendShootAccuracy sets this to UpdateCoinAmount, which replaces any other handler.
        /// HideShootAccuracy removes it.
        /// </summary>
        public Action<int> OnCoinChanged;

        public RectTransform CoinAnchor;
        private Vector2 whereToGo;

        public Sequence mySequence;
        private int decreasingCoins; 

        protected override void Awake()
        {
            base.Awake();
            // The screen point is captured once, from the first green message. Every case in
            // AppendShootAccuracy anchors the coin label relative to it.
            storedmessagePosition = ScreenInformation.Instance.WorldToScreenPoint(greenMessage[0].transform.position);
        }

        public override void ResetPanel()
        {
            base.ResetPanel();
            Vector2 coinWorldPosition = ((UIBattleCollectable)UIGameManager.Instance.GetPanel(EGamePanelID.UICoins)).coinPosition;
            whereToGo = ScreenInformation.Instance.WorldToScreenPoint(coinWorldPosition);
        }


        public void CreateSequence()
        {
            nextTime = 0;
            mySequence = DOTween.Sequence();
            // The 0.3s interval gives the sequence a minimum length. Callbacks inserted later
            // extend it, and OnComplete hides the panel after the last one.
            mySequence.AppendInterval(0.3f);
            mySequence.OnComplete(() =>
            {
                Hide();

            });
        }

        protected override Tween ShowTween
        {
            get
            {
                var sequence = DOTween.Sequence();

                sequence.Insert(0, CanvasGroup.DOFade(1, 0.1f).SetEase(Ease.Linear));

                // SetUpdate(true) makes the fade run independently of Time.timeScale, so it still
                // plays while time is slowed.
                return sequence.SetUpdate(true).Play();
            }
        }

        public int DecreasingCoins
        {
            get { return decreasingCoins; }
            // Every assignment, including the decrements scheduled per coin, is pushed to
            // OnCoinChanged, and that drives the label.
            set
            {
                decreasingCoins = value;

                OnCoinChanged?.Invoke(decreasingCoins);
            }
        }

        public void Play()
        {
             mySequence.SetAutoKill(true);
             mySequence.Play();
        }

        public bool IsSequenceEnded()
        {
            // A missing sequence counts as ended. A killed sequence is no longer active, so it
            // also counts as ended.
            if (mySequence == null)
                return true;
            else
                return (!mySequence.IsActive() || mySequence.IsComplete());
        }

        public void AppendShootAccuracy(int coinDrop)
        {
            UpdateCoinAmount(coinDrop);
            OnCoinChanged = UpdateCoinAmount;            
            ShotType result = ProjectileManager.Instance.shotType;
            switch (result) {
                case ShotType.GoodShot:
                    {
                        shownMessage = purpleMessage[UnityEngine.Random.Range(0, purpleMessage.Count)];
                        shownMessage.gameObject.SetActive(true);
                        SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UISuccessPurple);

                        CoinAnchor.anchoredPosition = storedmessagePosition;
                        // The coin label sits at the message's bottom-right corner: half its
                        // height down and half its width right from the stored point.
                        CoinAnchor.transform.AddLocalPositionY(-shownMessage.GetComponent<RectTransform>().sizeDelta.y / 2);
                        CoinAnchor.transform.AddLocalPositionX(shownMessage.GetComponent<RectTransform>().sizeDelta.x / 2);
                    }
                    break;
                case ShotType.ExceptionalShot:
                case ShotType.DamagePower:
                    {
                        shownMessage = greenMessage[UnityEngine.Random.Range(0, greenMessage.Count)];
                        shownMessage.gameObject.SetActive(true);
                        SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UISuccessGreen);

                        CoinAnchor.anchoredPosition = storedmessagePosition;
                        CoinAnchor.transform.AddLocalPositionY(-shownMessage.GetComponent<RectTransform>().sizeDelta.y / 2);
                        CoinAnchor.transform.AddLocalPositionX(shownMessage.GetComponent<RectTransform>().sizeDelta.x / 2);
                    }
                    break;
                case ShotType.Fatality:
                    {
                        shownMessage = orangeMessage[UnityEngine.Random.Range(0, orangeMessage.Count)];
                        shownMessage.gameObject.SetActive(true);
                        SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UIFatalitySfx);

                        CoinAnchor.anchoredPosition = storedmessagePosition;
                        CoinAnchor.transform.AddLocalPositionY(-shownMessage.GetComponent<RectTransform>().sizeDelta.y / 2);
                        CoinAnchor.transform.AddLocalPositionX(shownMessage.GetComponent<RectTransform>().sizeDelta.x / 2); ;
                    }
                    break;
                case ShotType.None:
                case ShotType.Miss:
                case ShotType.CloseMiss:
                case ShotType.WeakShot:
                case ShotType.SuportPower:
                default:
                    {
                        CoinAnchor.anchoredPosition = storedmessagePosition;
                        // In these cases no message is activated and no sound plays. The label is
                        // only moved down by a green message's half height. That message still
                        // becomes shownMessage, so HideShootAccuracy will call FadeOut on it.
                        shownMessage = greenMessage[UnityEngine.Random.Range(0, greenMessage.Count)];
                        CoinAnchor.transform.AddLocalPositionY(-shownMessage.GetComponent<RectTransform>().sizeDelta.y / 2);
                    }
                    break;
            }

            // Per-shot timeline relative to nextTime: at 0 the coin icon pops, from 0.3 the
            // sprites appear, at 0.4 the icon shrinks back and counting starts, from 0.5 the coins
            // fly, and at 1.0 the battle panel bumps.
            mySequence.InsertCallback(nextTime, CoinAppear);
            mySequence.InsertCallback(nextTime + 0.4f, CoinDebump);

            coinsGained = coinDrop;

            DecreasingCoins = coinsGained;

            // Decrements are 0.03s apart and increments 0.04s apart. With 10 coins the counter
            // reaches 0 at nextTime+0.67, while the last GameManager increment lands at
            // nextTime+0.76.
            for (int i = 0; i < coinsGained; i++)
            {
                mySequence.InsertCallback((nextTime + 0.4f) + (i * 0.03F), () => {
                    DecreasingCoins--;
                });

                mySequence.InsertCallback((nextTime + 0.4f) + (i * 0.04F),
                    () =>
                {
                    Singleton<GameManager>.Instance.IncreaseCoinsGainInBattle(1);
                });
            }

            // The bump lasts 0.1s per flying sprite, so 5 sprites give a 0.5s bump.
            mySequence.InsertCallback(nextTime + 1, () =>
            {
                ((UIBattleCollectable)UIGameManager.Instance.GetPanel(EGamePanelID.UICoins)).DoCoinBump(Mathf.Min(coinsDrop.Count, coinsGained) * 0.1f);
            });

            // At most coinsDrop.Count sprites fly. With 8 sprites and 20 coins, 8 fly while the
            // counter still counts all 20.
            for (int i = 0; i < Mathf.Min(coinsDrop.Count, coinsGained); i++)
            {
                var j = i;
                mySequence.InsertCallback((nextTime + 0.3f) + (i * 0.04F), () =>
                {
                    ShowCoin(j);
                });

                // Each sprite leaves 0.07s after the previous one, reaches whereToGo in 1s, and is
                // hidden on arrival.
                mySequence.Insert((nextTime + 0.5f) + (i * 0.07f),
                    coinsDrop[j].DOAnchorPos(whereToGo, 1, false).SetEase(Ease.OutExpo)
                        .OnComplete(() =>
                        {
                            HideCoin(j);
                        }));

                // Join places the scale tween at the same start time as the preceding Insert, so
                // each coin keeps its mirrored x of -1 while it flies.
                mySequence.Join(coinsDrop[j].DOScale(new Vector2(-1, 1), 1));
            }

            // The message and coin group hide when the last sprite starts flying. With 8 sprites
            // that is nextTime+1.06.
            mySequence.InsertCallback(nextTime + 0.5f + (Mathf.Min(coinsDrop.Count, coinsGained) * 0.07f), HideShootAccuracy);

            // Each shot takes a 1.25s slot, so the next shot begins after this one's bump at +1.0.
            nextTime += 1.25f;
        }

        private void UpdateCoinAmount(int value)
        {

            coinAmount.text = "+ " + value;
        }


        void CoinAppear()
        {
            CoinGain.gameObject.SetActive(true);
            // The icon's grandchild is mirrored on x and pops to 1.3. CoinDebump brings it back to
            // 1 from +0.4.
            CoinGain.transform.GetChild(0).GetChild(0).localScale = new Vector3(-1, 1, 1);
            // The start point is recomputed on each appearance, so it follows baseCoinTransform's
            // current screen position. ShowCoin also resets each sprite to this point.
            storedAnchoredPosition = ScreenInformation.Instance.WorldToScreenPoint(baseCoinTransform.position);
            for (int i = 0; i < coinsDrop.Count; i++)
            {
                coinsDrop[i].anchoredPosition = storedAnchoredPosition;
            }

            CoinGain.transform.GetChild(0).GetChild(0).DOScale(new Vector2(-1.3f, 1.3f), 0.3f);
        }

        void CoinDebump()
        {
            CoinGain.transform.GetChild(0).GetChild(0).DOScale(new Vector2(-1f, 1f), 0.4f);
        }



        void HideShootAccuracy()
        {
            CoinGain.gameObject.SetActive(false);
            if (shownMessage != null)
            {
                shownMessage.FadeOut();
            }
            // Decrement callbacks still pending after this point change DecreasingCoins without
            // updating the label.
            OnCoinChanged -= UpdateCoinAmount;
        }

        void ShowCoin(int i)
        {
            coinsDrop[i].gameObject.SetActive(true);
            coinsDrop[i].transform.localScale = new Vector2(-1, 1);
            coinsDrop[i].anchoredPosition = storedAnchoredPosition;
            
           Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsCollect());
          
        }

        void HideCoin(int i)
        {
            coinsDrop[i].gameObject.SetActive(false);
        }

        public void OnDisable()
        {
            if (shownMessage != null)
            {
                // Kill(false) stops the sequence without completing it, so its OnComplete Hide is
                // not triggered.
                CancelInvoke();
                mySequence.Kill(false);
                shownMessage.gameObject.SetActive(false);
                CoinGain.gameObject.SetActive(false);
            }
        }
    }
}
