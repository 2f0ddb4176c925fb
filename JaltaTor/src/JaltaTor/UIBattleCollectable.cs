/*
 * Shows the coins gained in the current battle as a "+" label and plays a scale-and-flash "bump"
 * on the coin group. Awake subscribes the label refresh to GameManager's coin-change event, and
 * OnDestroy removes that subscription. The refresh ignores the event's argument and always reads
 * GameManager.CoinsGainInBattle. coinPosition gives the token's world position so other panels,
 * such as the shot-accuracy panel, can fly coins towards it.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace JaltaTor
{
    public class UIBattleCollectable : UIPanel
    {
        [SerializeField] private TextMeshProUGUI coinsAmount;
        [SerializeField] private RectTransform CoinsToken;

        [SerializeField] public GameObject _coinGroup;
        [SerializeField] private List<UnityEngine.UI.Image> _coinThingsToBlink;
        [SerializeField] private Material _blinkMaterial;
        [SerializeField] private float _coinBumpFactor = 1.5f;
        [SerializeField] private float _coinBumpInDuration = 0.15f;
        [SerializeField] private float _coinBumpOutDuration = 0.05f;
        [SerializeField, Range(0f, 1f)] private float _blinkStrengh = 0.5f;
        Sequence _bumpCoinTween;

        public Vector2 coinPosition { get { return CoinsToken.position; } }

        protected override void Awake()
        {
            base.Awake();
            GameManager.Instance.OnCoinsChanged += UpdateCoinAmount;

            for (int i = 0; i < _coinThingsToBlink.Count; i++)
            {
                // Each image gets its own copy of the blink material, so tweening _BlinkAmount on
                // one image leaves the shared _blinkMaterial asset unchanged.
                _coinThingsToBlink[i].material = Object.Instantiate<Material>(_blinkMaterial);
            }
        }

        public override void ResetPanel()
        {
            base.ResetPanel();
            // The argument is ignored, so this redraws the label from the current
            // CoinsGainInBattle.
            UpdateCoinAmount(0);
        }

        private void UpdateCoinAmount(int value)
        {
            int amount = GameManager.Instance.CoinsGainInBattle;

            string result = "";
            // The comparisons are strict and the result is truncated: 1000 shows "+1000", 1500
            // shows "+1K" and 2,500,000 shows "+2M".
            if (amount > 1000000)
                result = (long)(amount / 1000000f) + "M";
            else if (amount > 1000)
                result = (long)(amount / 1000f) + "K";
            else
                result = amount.ToString();

            coinsAmount.text = "+"+ result;
        }

        /// <summary>
        /// Adds bump cycles until their total length reaches duration. With the default 0.15s in
        /// and 0.05s out, a duration of 0.5 runs at timer 0, 0.2 and 0.4, giving three bumps. A
        /// duration of zero or less plays an empty sequence.
        /// </summary>
        public void DoCoinBump(float duration)
        {
            // A new bump replaces a running one, so two sequences never drive the same scale at
            // once.
            if (_bumpCoinTween != null) { _bumpCoinTween.Kill(); }
            _bumpCoinTween = DOTween.Sequence();

            // A bump killed mid-tween can leave the group enlarged, so scale is reset before the
            // new cycles start.
            _coinGroup.transform.localScale = Vector3.one;

            float timer = 0;
            while (timer < duration)
            {
                _bumpCoinTween.Append(_coinGroup.transform.DOScale(_coinBumpFactor, _coinBumpInDuration).SetEase(Ease.OutQuad));
                float t = timer;
                for (int i = 0; i < _coinThingsToBlink.Count; i++)
                {
                    int j = i;
                    // The times are absolute, while the scale steps are appended. Because t tracks
                    // the appended length, the flash peaks exactly as the scale-up ends and then
                    // fades over the next 0.1s.
                    _bumpCoinTween.Insert(t + _coinBumpInDuration - 0.1f, _coinThingsToBlink[j].material.DOFloat(_blinkStrengh, "_BlinkAmount", 0.1f).SetEase(Ease.InQuart));
                    _bumpCoinTween.Insert(t + _coinBumpInDuration, _coinThingsToBlink[j].material.DOFloat(0, "_BlinkAmount", 0.1f).SetEase(Ease.OutQuart));
                }

                _bumpCoinTween.Append(_coinGroup.transform.DOScale(1f, _coinBumpOutDuration).SetEase(Ease.OutQuad));
                timer += _coinBumpInDuration + _coinBumpOutDuration;
            }

            _bumpCoinTween.Play();
        }

        private void OnDestroy()
        {
            // The handler is removed only while GameManager still exists.
            if (GameManager.IsInstantiated) { GameManager.Instance.OnCoinsChanged -= UpdateCoinAmount; }
        }
    }
}
