/*
 * Character health bar panel. Init subscribes to a Health component's changes and draws it at
 * once, setting the slider to the health ratio and hiding the delimiter only at exactly 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UIWSLifebar : UIPanel
    {
        [SerializeField] private Slider characterLifeBar;
        [SerializeField] private GameObject characterLifeDelimiter;

        public void Init(Health healthComponent)
        {
            healthComponent.OnHealthChanged += (pv, diff) => UpdateHp(pv, diff);
            UpdateHp(healthComponent, 0);
        }

        private void UpdateHp(Health pv, int diff)
        {
            characterLifeBar.value = pv.CurrentHp / pv.MaxHp;
            if (characterLifeBar.value == 1)
            {
                characterLifeDelimiter.SetActive(false);
            }
            else
            {
                characterLifeDelimiter.SetActive(true);
            }
        }
    }
}
