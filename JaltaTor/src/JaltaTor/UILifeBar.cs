/*
 * Shows the owning player's portrait, localized name and an animated health bar. ResetPanel fills
 * the portrait and name, subscribes a cached handler to the player's health changes and draws the
 * current health at once. UnRegister removes that same cached handler.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UILifeBar : UIPanel
    {
        [SerializeField] private Slider playerLifeBar;
        [SerializeField] private GameObject playerLifeDelimiter;

        [SerializeField] private TextMeshProUGUI playerName;
        [SerializeField] private Image playerPortrait;

        /// <summary>
        /// Created once and reused, so the same delegate instance can be removed in UnRegister.
        /// </summary>
        private Health.HealthChangeEvent _healthChangedHandler;

        public override void ResetPanel()
        {
            Player pl = Singleton<PlayerManager>.Instance.GetOwner();
            Sprite characterSprite = pl.CharacterData.CharacterMiniIcon;
            playerPortrait.sprite = characterSprite;

            var size = characterSprite.rect.size;
            playerPortrait.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y);
            playerPortrait.GetComponent<RectTransform>().pivot = new Vector2(characterSprite.pivot.x / size.x, 0);
            playerPortrait.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            playerName.text = Localization.Instance.GetTranslationText(pl.CharacterData.CharacterNameLocalisationKey);
            if (_healthChangedHandler == null)
                _healthChangedHandler = (pv, diff) => UpdateHp(pv, diff);
            pl.Health.OnHealthChanged += _healthChangedHandler;
            // Draws the bar immediately with a zero difference instead of waiting for the first
            // health change.
            UpdateHp(pl.Health, 0);
        }

        private void UpdateHp(Health pv, int diff)
        {
            // Tweens the slider to the health ratio over one second. The delimiter hides only when
            // the ratio equals exactly 1.
            playerLifeBar.DOValue(pv.CurrentHp / pv.MaxHp, 1, false);
            if (pv.CurrentHp / pv.MaxHp == 1)
            {
                playerLifeDelimiter.SetActive(false);
            }
            else
            {
                playerLifeDelimiter.SetActive(true);
            }
        }

        public void UnRegister(Health health, int teamIndex)
        {
            health.OnHealthChanged -= _healthChangedHandler;
        }

    }
}
