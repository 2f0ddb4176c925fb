/*
 * Plays the reward-box opening screen. SetRewardBox picks the box rarity, fetches its reward from
 * the progression system and builds one DOTween sequence. That sequence drops and opens the
 * matching chest, spins two background wheels, flies coin and key icons to the economy bar while a
 * counter ticks down, and then hides the panel. Awake must run first, because the sequence
 * triggers the chest animators that Awake instantiates, one per rarity. Show turns DOTween's
 * default autoplay off so tweens here start only through an explicit Play, and Hide turns it back
 * on, saves player data and hides the chests, wheels and economy bar.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace JaltaTor
{
    public class UIOpenRewarBox : UIPanel
    {
        /// <summary>
        /// Parent under which Awake instantiates one chest prefab per rarity.
        /// </summary>
        public Transform boxLocator;
        /// <summary>
        /// Maps each rarity to the Animator of its instantiated chest; a rarity missing here makes
        /// the sequence callbacks throw KeyNotFoundException when they index it.
        /// </summary>
        Dictionary<ERarityId, Animator> boxAnimators;
        public Sequence mySequence;
        /// <summary>
        /// Pool of coin icons flown to the economy bar; no more icons fly than this list holds,
        /// whatever the reward count.
        /// </summary>
        public List<RectTransform> coinsDrop;
        public List<RectTransform> KeysDrop;
        public Animator coinAnimator;
        public Animator keyAnimator;
        public Transform coinPosition;
        public Transform keyPosition;
        /// <summary>
        /// Reward and rarity of the box being opened; the sequence callbacks read these when they
        /// fire, not when they are created.
        /// </summary>
        ProgressionSystem.BoxReward boxReward;
        ERarityId boxRarity;
        public GameObject TokenCharacterSlider;
        public Slider CharacterTokenSlider;
        public TextMeshProUGUI CharacterTokenValue;
        public Image CharacterImage;
        public Image TokenImage;

        /// <summary>
        /// True when no sequence was built, when it was killed (Play sets autokill, so this
        /// includes after it finishes), or when it has completed; false only while a live sequence
        /// is still running.
        /// </summary>
        public bool IsSequenceEnded()
        {

            return !(mySequence != null && mySequence.IsActive() && !mySequence.IsComplete());
        }

        public TextMeshProUGUI amount;

        public RectTransform rotatingWell01;
        public RectTransform rotatingWell02;
        /// <summary>
        /// Endless rotation tweens started at the open step; Hide kills them.
        /// </summary>
        Tweener rotatingTweener01;
        Tweener rotatingTweener02;

    protected override void Awake()
        {
            uiEconomy.ResetPanel();
            base.Awake();
            // Each chest starts inactive and appears only when the fall callback enables the one
            // for boxRarity; Dictionary.Add throws if two database entries share a rarityId.
            if (boxAnimators == null)
            {
                boxAnimators = new Dictionary<ERarityId, Animator>();
                for (int i = 0; i < Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().rewardBoxRarities.Length; ++i)
                {
                    GameObject go = GameObject.Instantiate(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().rewardBoxRarities[i].chestPrefab, boxLocator);
                    go.SetActive(false);
                    boxAnimators.Add(Singleton<DataManager>.Instance.MemoryData.GetRewardBoxDatabase().rewardBoxRarities[i].rarityId, go.GetComponent<Animator>());
                }
            }
        }

        public override void Show()
        {
            base.Show();
            // With autoplay off, the sequence and the wheel tweens built in CreateSequence wait
            // for their explicit Play calls instead of starting on creation.
            DOTween.defaultAutoPlay = AutoPlay.None;
            uiBackGround.Show();
        }


        public override void Hide()
        {
            base.Hide();
            // The sequence's last callback calls Hide, so this local save happens after
            // SetRewardBox has passed the gains to the progression system.
            Singleton<DataManager>.Instance.PlayerData.SaveLocal();
            DOTween.defaultAutoPlay = AutoPlay.All;
            foreach (Animator anima in boxAnimators.Values)
                anima.gameObject.SetActive(false);
            rotatingTweener01.Kill();
            rotatingTweener02.Kill();
            uiEconomy.Hide();
        }

        /// <summary>
        /// Hides every reward widget, builds and starts the sequence, and only then passes the
        /// gains on and logs them. The callbacks fire on later frames and subtract coinGained and
        /// keyGained from the balance they read at that moment, so they expect that balance to
        /// already include the gain.
        /// </summary>
        public void SetRewardBox(ERarityId a_boxRarity, string origine)
        {
            boxRarity = a_boxRarity;
            boxReward = Singleton<ProgressionSystem>.Instance.GetBoxReward(boxRarity);
            amount.gameObject.SetActive(false);
            coinAnimator.gameObject.SetActive(false);
            keyAnimator.gameObject.SetActive(false);
            TokenCharacterSlider.SetActive(false);
            rotatingWell01.gameObject.SetActive(false);
            rotatingWell02.gameObject.SetActive(false);
            CreateSequence();
            // A zero gain skips both the update and the analytics event, and CreateSequence
            // likewise skips that stage.
            if (boxReward.coinGained > 0)
            {
                Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(boxReward.coinGained);
                O7Analytics.RewardBox("coins", a_boxRarity.ToString(), boxReward.coinGained, Singleton<DataManager>.Instance.PlayerData.GetCoins(), origine);
            }
            if (boxReward.keyGained > 0)
            {
                Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(boxReward.keyGained);
                O7Analytics.RewardBox("keys", a_boxRarity.ToString(), boxReward.keyGained, Singleton<DataManager>.Instance.PlayerData.GetKeys(), origine);
            }
        }

        public void CreateSequence()
        {

            // _totalTime is a cursor: each stage is inserted at it and then advances it by its
            // length. With these constants the chest falls at 0.3 s, opens at 0.9 s, and the first
            // reward stage starts at 1.91 s.
            _totalTime = SHOW_REWARD_ANIMASION_TIME;

            //Create sequences
            mySequence = DOTween.Sequence();

            // The 1.01 s interval gives the sequence a base length; callbacks inserted later than
            // that stretch it.
            mySequence.AppendInterval(OPPEN_BOX_ANIMASION_TIME);

            mySequence.InsertCallback(_totalTime, () =>
            {
                boxAnimators[boxRarity].gameObject.SetActive(true);
                boxAnimators[boxRarity].SetTrigger("Fall");
            });

            _totalTime += BOX_FALL_ANIMASION_TIME;

            mySequence.InsertCallback(_totalTime, () =>
            {
                uiEconomy.Show();
                // Shows the balances minus the gain so the counters can tick up to the real total
                // during the drop stage.
                uiEconomy.UpdateCoinAmount(0, Singleton<DataManager>.Instance.PlayerData.GetCoins() - boxReward.coinGained);
                uiEconomy.UpdateKeyAmount(0, Singleton<DataManager>.Instance.PlayerData.GetKeys() - boxReward.keyGained);
                //Open
                boxAnimators[boxRarity].SetTrigger("Open");

                rotatingWell01.gameObject.SetActive(true);
                // Adds 359 degrees around z every 6 s, looping forever with linear ease; the
                // second wheel turns the opposite way. Play is needed because autoplay is off.
                rotatingTweener01 = rotatingWell01.DOLocalRotate(new Vector3 (0,0,359f),6f,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).Play();
                rotatingWell02.gameObject.SetActive(true);
                rotatingTweener02 = rotatingWell02.DOLocalRotate(new Vector3 (0,0,-359f),6f,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).Play();
            });


            _totalTime += OPPEN_BOX_ANIMASION_TIME;

            mySequence.OnComplete(() =>
            {
                Hide();
            });


            // Coin stage traced from 1.91 s: the Spit trigger and the "+ coinGained" label are set
            // at 1.91, the coin pops at 2.16, the label shows at 2.46, drops are based at 2.96,
            // the bar bumps at 3.16, and cleanup runs at 4.16, where the key stage begins.
            if (boxReward.coinGained > 0)
            {
                Vector3 pos = uiEconomy.coinPos;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    UpdateAmount(boxReward.coinGained);
                    boxAnimators[boxRarity].SetTrigger("Spit");
                });

                _totalTime += 0.25f;

                //Monnaie pop
                mySequence.InsertCallback(_totalTime, () =>
                {
                    coinAnimator.gameObject.SetActive(true);
                    coinAnimator.SetTrigger("Show");
                });

                _totalTime += SHOW_REWARD_ANIMASION_TIME;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    amount.gameObject.SetActive(true);
                });

                _totalTime += 0.5f;

                mySequence.InsertCallback(_totalTime + 0.2f, () =>
                {
                    uiEconomy.DoCoinBump(SHOW_REWARD_DRATION);
                });

                // One tick per unit of reward, spread over one second. For coinGained = 4 the
                // label reads 3, 2, 1, 0 at 0, 0.25, 0.5 and 0.75 s past the base, and the bar
                // counter steps up 0.1 s after each, reaching the full balance on the last. end
                // copies i + 1 so each closure keeps its own value.
                for (int i = 0; i < boxReward.coinGained; i++)
                {
                    int end = i + 1;
                    mySequence.InsertCallback(_totalTime + i * SHOW_REWARD_DRATION / boxReward.coinGained + 0.1f, () =>
                    {
                        uiEconomy.UpdateCoinAmount(0, Singleton<DataManager>.Instance.PlayerData.GetCoins() + end - boxReward.coinGained);
                    });
                    mySequence.InsertCallback(_totalTime + i * SHOW_REWARD_DRATION / boxReward.coinGained, () =>
                    {
                        UpdateAmount(boxReward.coinGained - end);
                    });
                }
                // For 3 icons the flights start at 0, 0.333 and 0.667 s. Each ShowCoin fires 0.01
                // s per index earlier, so the icon is reset to the chest position and scale 2.7
                // before its tween starts reading values.
                int iterations = Mathf.Min(coinsDrop.Count, boxReward.coinGained);
                for (int i = 0; i < iterations; ++i)
                {
                    int a = i;
                    mySequence.InsertCallback(_totalTime + i * (SHOW_REWARD_DRATION / iterations - 0.01f), () =>
                    {
                        ShowCoin(a);
                    });
                    // Each icon eases toward the economy bar's coin position over one second and
                    // is hidden and moved back when it lands, while the joined tween shrinks it
                    // from 2.7 to 1.
                    mySequence.Insert(_totalTime + i * SHOW_REWARD_DRATION / iterations, coinsDrop[a].DOAnchorPos(pos, SHOW_REWARD_DRATION).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        HideCoin(a);
                    }));
                    mySequence.Join(coinsDrop[a].DOScale(new Vector2(1f, 1f), SHOW_REWARD_DRATION).SetEase(Ease.OutExpo));
                }


                _totalTime += SHOW_REWARD_DRATION + 0.2f;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    coinAnimator.gameObject.SetActive(false);
                    amount.gameObject.SetActive(false);
                });
            }

            // Key stage repeats the coin timing from wherever the cursor ended: 1.91 s with no
            // coins, otherwise 4.16 s.
            if (boxReward.keyGained > 0)
            {
                Vector3 pos = uiEconomy.keyPos;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    UpdateAmount(boxReward.keyGained);
                    boxAnimators[boxRarity].SetTrigger("Spit");
                });

                _totalTime += 0.25f;

                //Monnaie pop
                mySequence.InsertCallback(_totalTime, () =>
                {
                    keyAnimator.gameObject.SetActive(true);
                    keyAnimator.SetTrigger("Show");
                });

                _totalTime += SHOW_REWARD_ANIMASION_TIME;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    amount.gameObject.SetActive(true);
                });

                _totalTime += 0.5f;

                mySequence.InsertCallback(_totalTime + 0.2f, () =>
                {
                    uiEconomy.DokeyBump(SHOW_REWARD_DRATION);
                });

                for (int i = 0; i < boxReward.keyGained; i++)
                {
                    int end = i + 1;
                    mySequence.InsertCallback(_totalTime + i * SHOW_REWARD_DRATION / boxReward.keyGained + 0.1f, () =>
                    {
                        uiEconomy.UpdateKeyAmount(0, Singleton<DataManager>.Instance.PlayerData.GetKeys() + end - boxReward.keyGained);
                    });
                    mySequence.InsertCallback(_totalTime + i * SHOW_REWARD_DRATION / boxReward.keyGained, () =>
                    {
                        UpdateAmount(boxReward.keyGained - end);
                    });
                }
                int iterations = Mathf.Min(KeysDrop.Count, boxReward.keyGained);
                for (int i = 0; i < iterations; ++i)
                {
                    int a = i;
                    mySequence.InsertCallback(_totalTime + i * (SHOW_REWARD_DRATION / iterations - 0.01f), () =>
                    {
                        ShowKey(a);
                    });
                    mySequence.Insert(_totalTime + i * SHOW_REWARD_DRATION / iterations, KeysDrop[a].DOAnchorPos(pos, SHOW_REWARD_DRATION).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        HideKey(a);
                    }));
                    mySequence.Join(KeysDrop[a].DOScale(new Vector2(1f, 1f), SHOW_REWARD_DRATION).SetEase(Ease.OutExpo));
                }


                _totalTime += SHOW_REWARD_DRATION + 0.2f;

                mySequence.InsertCallback(_totalTime, () =>
                {
                    keyAnimator.gameObject.SetActive(false);
                    amount.gameObject.SetActive(false);
                });
            }

            int specialitesCost = boxReward.specialCurrensieGained.Count;

            mySequence.OnComplete(() =>
            {
                Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(0, true);
                Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(0, true);
            });

            // Last callback hides the panel 0.3 s after the final stage, at 4.46 s for a coin-only
            // box.
            mySequence.InsertCallback(_totalTime + SHOW_REWARD_ANIMASION_TIME, () =>
            {
                Hide();
            });

            Play();
        }

        public void Play()
        {
            // Autokill frees the sequence once it finishes, which is also what makes
            // IsSequenceEnded return true afterwards.
            mySequence.SetAutoKill();
            mySequence.Play();
        }

        void UpdateAmount(int value)
        {
            amount.text = "+ " + value;
        }

        public void ShowCoin(int i)
        {
            coinsDrop[i].gameObject.SetActive(true);
            // Each flight starts enlarged at the chest-side coin anchor and shrinks while
            // travelling; the random collect sound plays once per icon.
            coinsDrop[i].localScale = new Vector2(2.7f, 2.7f);
            coinsDrop[i].position = coinPosition.position;
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsCollect());
        }

        public void HideCoin(int i)
        {
            coinsDrop[i].position = coinPosition.position;
            coinsDrop[i].gameObject.SetActive(false);
        }
        public void ShowKey(int i)
        {
            KeysDrop[i].gameObject.SetActive(true);
            // Keys start at scale 3 rather than 2.7; otherwise they follow the same reset as
            // coins.
            KeysDrop[i].localScale = new Vector2(3f, 3f);
            KeysDrop[i].position = keyPosition.position;
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsCollect());
        }

        public void HideKey(int i)
        {
            KeysDrop[i].position = keyPosition.position;
            KeysDrop[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// Stage lengths in seconds. They only set where later callbacks are inserted and do not
        /// drive the chest Animator clips.
        /// </summary>
        const float BOX_FALL_ANIMASION_TIME = 0.6f;
        const float OPPEN_BOX_ANIMASION_TIME = 1.01f;
        const float SHOW_REWARD_ANIMASION_TIME = 0.3f; //Time Before showing the reward, the idle time
        const float SHOW_REWARD_DRATION = 1f; //time the coins will travel
        float _totalTime;
        public UIBackground uiBackGround;

        public UIEconomy uiEconomy;
    }
}
