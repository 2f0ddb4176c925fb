/*
 * Displays the player's coin and key counters on a sliding panel and animates their changes. Show
 * fills both counters from saved player data and subscribes to the progression system's change
 * events; Hide removes those handlers. Each event passes a change and a new total. The total sets
 * the counter text, while a non-zero change shows a floating signed label and a short scale bump
 * with a blink of the group's images. Running tweens are kept in fields, so each new change kills
 * the previous animation before starting its own.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UIEconomy : UISlidingPanel
    {
        /// <summary>
        /// Scale factors and phase durations used only by the timed DoCoinBump/DokeyBump loops; the
        /// event-driven bump in ElementBump uses its own fixed 1.2 scale and 0.1 s phases.
        /// </summary>
        [SerializeField] private float _coinBumpFactor = 1.5f;
        [SerializeField] private float _keyBumpFactor = 1.5f;
        [SerializeField] private float _coinBumpInDuration = 1.5f;
        [SerializeField] private float _keyBumpInDuration = 1.5f;
        [SerializeField] private float _coinBumpOutDuration = 0.2f;
        [SerializeField] private float _keyBumpOutDuration = 0.1f;
        /// <summary>
        /// Peak value written to the blink material's _BlinkAmount during a bump; 0 means no blink.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)] private float _blinkStrengh = 0.5f;
        [SerializeField] private List<Image> _keyThingsToBlink = new List<Image>();
        [SerializeField] private List<Image> _coinThingsToBlink = new List<Image>();

        public TextMeshProUGUI CoinsCounter;
        public TextMeshProUGUI KeysCounter;

        public RectTransform coinT;
        public RectTransform keyT;
        [SerializeField] private TextMeshProUGUI _textCoinsAnimated;
        [SerializeField] private TextMeshProUGUI _textKeysAnimated;
        /// <summary>
        /// Held so that the next change can kill the label animation before restarting it.
        /// </summary>
        private Tween _tweenCoinsAnimated;
        private Tween _tweenKeysAnimated;

        [SerializeField] public GameObject _coinGroup;
        [SerializeField] public GameObject _keyGroup;
        [SerializeField] private Material _blinkMaterial;

        /// <summary>
        /// Screen positions of the coin and key icons, computed in ResetPanel and readable inside
        /// the assembly.
        /// </summary>
        internal Vector3 coinPos;
        internal Vector3 keyPos;
        private Sequence _bumpCoinTween;
        private Sequence _bumpKeyTween;

        public void HideKeys()
        {
            _keyGroup.SetActive(false);
        }

        public void ShowKeys()
        {
            _keyGroup.SetActive(true);
        }

        public override void ResetPanel()
        {
            base.ResetPanel();
            // Converts the icon's world position to a screen point, then shifts it left by half
            // the rect's width.
            coinPos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(coinT.position);
            coinPos.x -= coinT.sizeDelta.x / 2f;
            keyPos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(keyT.position);
            keyPos.x -= keyT.sizeDelta.x / 2f;
        }

        protected override void Awake()
        {
            base.Awake();
            // Each image gets its own copy of the blink material, so tweening _BlinkAmount on one
            // image leaves the shared asset and the other images unchanged.
            for(int i = 0; i < _coinThingsToBlink.Count; ++i)
                _coinThingsToBlink[i].material = Instantiate(_blinkMaterial);
            for(int i = 0; i < _keyThingsToBlink.Count; ++i)
                _keyThingsToBlink[i].material = Instantiate(_blinkMaterial);
        }

        /// <summary>
        /// keyAmount is the change and newValue the total to display; the text updates even when
        /// the change is zero, but the animation is skipped then.
        /// </summary>
        public void UpdateKeyAmount(int keyAmount, int newValue)
        {
            UpdateKeyText(newValue);
            AnimateKeys(keyAmount);
        }

        private void UpdateKeyText(int newValue)
        {
            KeysCounter.text = newValue.ToString();
        }

        public void DokeyBump(float duration)
        {
            _bumpKeyTween.Kill();
            _bumpKeyTween = DOTween.Sequence();
            _keyGroup.transform.localScale = Vector3.one;
            // Repeats bumps until their summed in-plus-out durations reach duration, like
            // DoCoinBump.
            for (var d = 0f; d < duration; d += _keyBumpInDuration + _keyBumpOutDuration)
            {
                _bumpKeyTween.Append(_keyGroup.transform.DOScale(_keyBumpFactor, _keyBumpInDuration)
                    .SetEase(Ease.OutQuad));

                var t = d;
                for(int i = 0; i < _keyThingsToBlink.Count; ++i)
                {
                    var end = i;
                    _bumpKeyTween.Insert(t + _keyBumpInDuration - 0.1f, _keyThingsToBlink[end].material.DOFloat(_blinkStrengh, "_BlinkAmount", 0.1f)
                            .SetEase(Ease.InQuart));

                    _bumpKeyTween.Insert(t + _keyBumpInDuration, _keyThingsToBlink[end].material.DOFloat(0f, "_BlinkAmount", 0.1f)
                            .SetEase(Ease.OutQuart));
                }
                _bumpKeyTween.Append(_keyGroup.transform.DOScale(1f, _keyBumpOutDuration / 2)
                    .SetEase(Ease.OutQuad));
            }
            _bumpKeyTween.Play();
        }

        public void UpdateCoinAmount(int coinAmount, int newValue)
        {
            UpdateCoinText(newValue);
            AnimateCoins(coinAmount);
        }

        private void UpdateCoinText(int newValue)
        {
            int finalValue = newValue;
            string strToDisplay = "";
            // Totals above one million show as truncated whole millions: 2,500,000 gives 2.5 and
            // displays "2M". Exactly 1,000,000 is not above the limit, so it shows in full.
            if(finalValue > 1000000)
            {
                float valueInK = finalValue / 1000000f;
                strToDisplay = (int) valueInK + "M";
            }
            else
                strToDisplay = finalValue.ToString();

            CoinsCounter.text = strToDisplay;
        }

        /// <summary>
        /// Builds a repeating bump lasting about duration seconds. With the defaults each bump
        /// takes 1.5 + 0.2 = 1.7 s, so duration 3 gives bumps starting at 0 and 1.7, and duration 0
        /// builds an empty sequence.
        /// </summary>
        public void DoCoinBump(float duration)
        {
            _bumpCoinTween.Kill();
            _bumpCoinTween = DOTween.Sequence();
            // Resets the scale so a killed sequence cannot leave the group enlarged when the new
            // one starts.
            _coinGroup.transform.localScale = Vector3.one;
            for (var d = 0f; d < duration; d += _coinBumpInDuration + _coinBumpOutDuration)
            {
                _bumpCoinTween.Append(_coinGroup.transform.DOScale(_coinBumpFactor, _coinBumpInDuration)
                    .SetEase(Ease.OutQuad));

                var t = d;
                for(int i = 0; i < _coinThingsToBlink.Count; ++i)
                {
                    var end = i;
                    // The blink rises during the last 0.1 s of each scale-up and peaks as it ends,
                    // then falls back to 0 over the next 0.1 s.
                    _bumpCoinTween.Insert(t + _coinBumpInDuration - 0.1f, _coinThingsToBlink[end].material.DOFloat(_blinkStrengh, "_BlinkAmount", 0.1f)
                    .SetEase(Ease.InQuart));

                    _bumpCoinTween.Insert(t + _coinBumpInDuration, _coinThingsToBlink[end].material.DOFloat(0f, "_BlinkAmount", 0.1f)
                    .SetEase(Ease.OutQuart));
                }
                _bumpCoinTween.Append(_coinGroup.transform.DOScale(1f, _coinBumpOutDuration)
                    .SetEase(Ease.OutQuad));
            }
            _bumpCoinTween.Play();
        }

        public override void Show()
        {
            base.Show();
            ShowKeys();
            // The counters are filled straight from saved data, because no change event fires when
            // the panel is shown.
            UpdateCoinText(Singleton<DataManager>.Instance.PlayerData.GetCoins());
            UpdateKeyText(Singleton<DataManager>.Instance.PlayerData.GetKeys());
            // These handlers are removed in Hide; keep the two sets matched.
            Singleton<ProgressionSystem>.Instance.OnKeysChanged += UpdateKeyAmount;
            Singleton<ProgressionSystem>.Instance.OnCoinsChanged += UpdateCoinAmount;
        }

        public override void Hide()
        {
            base.Hide();
            Singleton<ProgressionSystem>.Instance.OnKeysChanged -= UpdateKeyAmount;
            Singleton<ProgressionSystem>.Instance.OnCoinsChanged -= UpdateCoinAmount;
        }

        public void OnShopButton()
        {
            Singleton<UIMenuManager>.Instance.OnShopStateRequested?.Invoke("UIEconomy");
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
        }

        #region Animation

        /// <summary>
        /// A missing label or a zero change leaves the counter without a label or bump.
        /// </summary>
        private void AnimateCoins(int amount)
        {
            if (_textCoinsAnimated == null || amount == 0)
            {
                return;
            }

            _tweenCoinsAnimated.Kill();
            _tweenCoinsAnimated = AnimateValue(_textCoinsAnimated, amount);
            CoinBump();
        }

        private void AnimateKeys(int amount)
        {
            if (_textKeysAnimated == null || amount == 0)
            {
                return;
            }

            _tweenKeysAnimated.Kill();
            _tweenKeysAnimated = AnimateValue(_textKeysAnimated, amount);
            KeyBump();
        }

        private Sequence AnimateValue(TextMeshProUGUI textToAnimate, int amount)
        {
            textToAnimate.gameObject.SetActive(true);
            // The label reads sign, space, then magnitude: +5 becomes "+ 5" and -3 becomes "- 3".
            textToAnimate.text = $"{(amount > 0 ? "+" : "-")} {Mathf.Abs(amount)}";
            // Starts at double size, transparent, at anchored Y 55. It shrinks to normal size
            // while fading in over 0.2 s, holds for 0.7 s, then fades out while rising to Y 180
            // over 0.2 s, about 1.1 s in all. The label is deactivated when the fade-out
            // completes.
            textToAnimate.transform.localScale = Vector3.one * 2;
            (textToAnimate.transform as RectTransform).SetAnchoredPositionY(55);
            textToAnimate.color = new Color(1, 1, 1, 0);
            Sequence tween = DOTween.Sequence();
            tween.Append(textToAnimate.transform.DOScale(1, 0.2f).SetEase(Ease.OutQuart));
            tween.Join(textToAnimate.DOFade(1, 0.2f));
            tween.AppendInterval(0.7f);
            tween.Append(textToAnimate.DOFade(0, 0.2f).OnComplete(() => { textToAnimate.gameObject.SetActive(false); }));
            tween.Join((textToAnimate.transform as RectTransform).DOAnchorPosY(180, 0.2f));
            return tween;
        }

        private void CoinBump()
        {
            // This field is shared with DoCoinBump, so an event-driven bump cancels a running
            // timed bump, and the reverse.
            _bumpCoinTween.Kill();
            _bumpCoinTween = ElementBump(_coinGroup, _coinThingsToBlink);
        }

        private void KeyBump()
        {
            _bumpKeyTween.Kill();
            _bumpKeyTween = ElementBump(_keyGroup, _keyThingsToBlink);
        }

        /// <summary>
        /// Scales the group to 1.2 while raising every image's blink to _blinkStrengh over 0.1 s,
        /// then returns the scale to 1 and the blink to 0 over another 0.1 s.
        /// </summary>
        private Sequence ElementBump(GameObject group, List<Image> thingsToBlink)
        {
            Sequence tween = DOTween.Sequence();
            group.transform.localScale = Vector3.one;
            tween.Append(group.transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutQuad));
            for(int i = 0; i < thingsToBlink.Count; ++i)
            {
                tween.Join(thingsToBlink[i].material.DOFloat(_blinkStrengh, "_BlinkAmount", 0.1f).SetEase(Ease.InQuart));
            }
            tween.Append(group.transform.DOScale(1, 0.1f).SetEase(Ease.OutQuad));
            for(int i = 0; i < thingsToBlink.Count; ++i)
            {
                tween.Join(thingsToBlink[i].material.DOFloat(0f, "_BlinkAmount", 0.1f)
                            .SetEase(Ease.InQuart));
            }
            return tween;
        }
        #endregion
    }
}
