/*
 * Flies small batches of coin, key and token icons from one anchored position to another with
 * DOTween, for a popup that shows currency moving. Init stores the counts, positions, scales and
 * token sprites and resets the time cursor. CreateSequence then builds one sequence with a coin,
 * key and token stage in that order, skipping any stage whose count is zero, and Play starts it.
 * CalculateTime repeats the same stage arithmetic without building anything, so a caller can learn
 * the total length in advance. Hide kills any running sequence and deactivates every icon.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace JaltaTor
{
    public class UIPopupCoinAndKey : UIPanel
    {
        public Sequence mySequence;
        public List<RectTransform> coinsDrop;
        public List<RectTransform> KeysDrop;
        public List<RectTransform> TokenDrop;
        /// <summary>
        /// Init sets all three start positions from the same argument.
        /// </summary>
        private Vector2 coinPosition;
        private Vector2 keyPosition;
        private Vector2 tokenPosition;
        /// <summary>
        /// Icons appear at _startScale and tween to _endScale; tokens scale their first child
        /// instead of themselves.
        /// </summary>
        private float _startScale = 1;
        private float _endScale = 1;

        public bool IsSequenceEnded()
        {

            return !(mySequence != null && mySequence.IsActive() && !mySequence.IsComplete());
        }

        private const float SHOW_REWARD_ANIMASION_TIME = 0.3f; //Time Before showing the reward, the idle time
        private const float SHOW_REWARD_DRATION = 0.6f; //time the coins will travel
        float _totalTime;

        private int _keyCost = 0;
        private int _coinCost = 0;
        private int _token = 0;
        private Vector3 startingPoint = Vector3.zero;
        private Vector3 whereToGo = Vector3.zero;

        /// <summary>
        /// pos and where are anchored positions. tokens holds special-currency ids; _token keeps
        /// their full count, though only the first TokenDrop.Count ids get a sprite.
        /// </summary>
        public void Init(Vector3 pos, Vector3 where, float a_startScale = 1f, float a_endScale = 1f, int a_key = 0, int a_coin = 0, List<string> tokens = null)
        {
            _keyCost = a_key;
            _coinCost = a_coin;
            _totalTime = 0;
            coinPosition = pos;
            keyPosition = pos;
            tokenPosition = pos;
            whereToGo = where;
            _token = 0;
            _startScale = a_startScale;
            _endScale = a_endScale;

            if (tokens != null)
            {
                _token = tokens.Count;

                SpecialCurrenciesDatabase specialCurrenciesDatabase = Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase();

                // With 2 ids and 4 slots the loop stops after slot 1; slots past the last id are
                // left untouched.
                for (int i = 0; i < TokenDrop.Count; i++)
                {
                    if (i >= tokens.Count)
                        break;

                    SpecialCurrenciesData currency = specialCurrenciesDatabase.GetSpecialCurrency(tokens[i]);
                    TokenDrop[i].GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = currency.currencieImage;
                }
            }
        }

        /// <summary>
        /// Example: coins and tokens but no keys give 0.3 + 0.8 + 0.9 + 0.3 = 2.3 s. It also leaves
        /// _totalTime at the stage sum, and CreateSequence continues from that value, so Init's
        /// reset has to come between the two calls for drops to start at 0.3 s.
        /// </summary>
        public void CalculateTime(out float a_totalTime, int a_key = 0, int a_coin = 0, int a_token = 0)
        {
            _totalTime = 0f;
            _totalTime += SHOW_REWARD_ANIMASION_TIME;
            if (a_coin > 0)
            {
                _totalTime += SHOW_REWARD_DRATION + 0.2f;
            }
            if (a_key > 0)
            {
                _totalTime += SHOW_REWARD_DRATION + 0.2f;
            }

            if (a_token > 0)
            {
                _totalTime += SHOW_REWARD_DRATION + 0.3f;
            }
            a_totalTime = _totalTime + SHOW_REWARD_ANIMASION_TIME;
        }

        public void CreateSequence()
        {
            // Continues from the current cursor rather than zero, which is why Init resets it.
            _totalTime += SHOW_REWARD_ANIMASION_TIME;
            //Create sequences
            mySequence = DOTween.Sequence();

            if (_coinCost > 0)
            {
                // Flights are spread over 0.6 s: 3 icons start at 0, 0.2 and 0.4 s past the stage
                // start and each lasts 1 s. The cursor advances only 0.8 s, so the next stage
                // begins while the last icons are still travelling.
                int iterations = Mathf.Min(coinsDrop.Count, _coinCost);
                for (int i = 0; i < iterations; ++i)
                {
                    int a = i;
                    // Fires 0.01 s per index ahead of the tween, so the icon is placed at its
                    // start position before the tween reads its starting value.
                    mySequence.InsertCallback(_totalTime + i * (SHOW_REWARD_DRATION / iterations - 0.01f), () =>
                    {
                        ShowCoin(a);
                    });
                    mySequence.Insert(_totalTime + i * SHOW_REWARD_DRATION / iterations, coinsDrop[a].DOAnchorPos(whereToGo, 1f).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        HideCoin(a);
                    }));
                    mySequence.Join(coinsDrop[a].DOScale(Vector3.one * _endScale, 1f).SetEase(Ease.OutExpo));
                }
                _totalTime += SHOW_REWARD_DRATION + 0.2f;
            }

            if (_keyCost > 0)
            {
                int iterations = Mathf.Min(KeysDrop.Count, _keyCost);
                for (int i = 0; i < iterations; ++i)
                {
                    int a = i;
                    mySequence.InsertCallback(_totalTime + i * (SHOW_REWARD_DRATION / iterations - 0.01f), () =>
                    {
                        ShowKey(a);
                    });
                    mySequence.Insert(_totalTime + i * SHOW_REWARD_DRATION / iterations, KeysDrop[a].DOAnchorPos(whereToGo, 1f).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        HideKey(a);
                    }));
                    mySequence.Join(KeysDrop[a].DOScale(Vector3.one * _endScale, 1f).SetEase(Ease.OutExpo));
                }
                _totalTime += SHOW_REWARD_DRATION + 0.2f;
            }
            if (_token > 0)
            {
                int iterations = Mathf.Min(TokenDrop.Count, _token);
                for (int i = 0; i < iterations; ++i)
                {
                    int a = i;
                    mySequence.InsertCallback(_totalTime + i * (SHOW_REWARD_DRATION / iterations - 0.01f), () =>
                    {
                        ShowToken(a);
                    });
                    mySequence.Insert(_totalTime + i * SHOW_REWARD_DRATION / iterations, TokenDrop[a].DOAnchorPos(whereToGo, 1f).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        HideToken(a);
                    }));
                    // Token scale animates the child image, matching ShowToken, which sets the
                    // child's start scale.
                    mySequence.Join(TokenDrop[a].GetChild(0).DOScale(Vector3.one * _endScale, 1f).SetEase(Ease.OutExpo));
                }
                _totalTime += SHOW_REWARD_DRATION + 0.3f;
            }
        }

        public void Play()
        {
            // Autokill releases the sequence after it finishes, so IsSequenceEnded then returns
            // true.
            mySequence.SetAutoKill();
            mySequence.Play();
        }

        public void ShowCoin(int i)
        {
            coinsDrop[i].gameObject.SetActive(true);
            coinsDrop[i].localScale = Vector3.one * _startScale;
            coinsDrop[i].anchoredPosition = coinPosition;
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsCollect());
        }

        public void HideCoin(int i)
        {
            coinsDrop[i].anchoredPosition = coinPosition;
            coinsDrop[i].gameObject.SetActive(false);
        }

        public void ShowToken(int i)
        {
            // Tokens play no sound, unlike coins and keys.
            TokenDrop[i].gameObject.SetActive(true);
            TokenDrop[i].GetChild(0).localScale = Vector3.one * _startScale;
            TokenDrop[i].anchoredPosition = tokenPosition;
        }

        public void HideToken(int i)
        {
            TokenDrop[i].anchoredPosition = tokenPosition;
            TokenDrop[i].gameObject.SetActive(false);
        }

        public void ShowKey(int i)
        {
            KeysDrop[i].gameObject.SetActive(true);
            KeysDrop[i].localScale = Vector3.one * _startScale;
            KeysDrop[i].anchoredPosition = keyPosition;
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsCollect());
        }

        public void HideKey(int i)
        {
            KeysDrop[i].anchoredPosition = keyPosition;
            KeysDrop[i].gameObject.SetActive(false);
        }


        public override void Hide()
        {
            // Killing stops pending callbacks, including the HideCoin, HideKey and HideToken
            // completions, so the loops below deactivate any icon left mid-flight.
            if (mySequence != null)
            {
                mySequence.Kill();
                mySequence = null;
            }
            for (int i = 0; i < TokenDrop.Count; i++)
                TokenDrop[i].gameObject.SetActive(false);
            for (int i = 0; i < KeysDrop.Count; i++)
                KeysDrop[i].gameObject.SetActive(false);
            for (int i = 0; i < coinsDrop.Count; i++)
                coinsDrop[i].gameObject.SetActive(false);
            base.Hide();
        }
    }
}
