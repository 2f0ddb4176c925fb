/*
 * Toggles a tooltip object when its owner is clicked and hides it on the next touch anywhere. It
 * subscribes to InputManager.OnAnyTouch only while the tooltip is visible. The _hideLastTime flag
 * is set by that touch-triggered hide and cleared on each pointer down, so a click that arrives
 * after the hide doesn't reopen it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaltaTor
{
    public class Tooltip : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        [SerializeField]
        private GameObject tooltip;

        private bool _visible;
        private bool _hideLastTime;

        #region Unit Methods

        private void Awake()
        {
            // When no tooltip is assigned, logs the parent panel's name and skips hiding.
            if (tooltip == null)
            {
                JALNERIA.LogError(GetComponentInParent<UIPanel>().name);
                return;
            }
            _visible = false;
            tooltip.SetActive(false);
        }

        /// <summary>
        /// Hides the tooltip on disable, which also drops the OnAnyTouch subscription.
        /// </summary>
        private void OnDisable()
        {
            if(_visible)
            {
                ChangeVisibility();
            }
        }
        #endregion

        public void OnPointerDown(PointerEventData eventData)
        {
            _hideLastTime = false;
        }

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            if(_hideLastTime)
            {
                return;
            }
            ChangeVisibility();
        }

        private void Hide()
        {
            _hideLastTime = true;
            ChangeVisibility();
        }

        private void ChangeVisibility()
        {
            if(!_visible)
            {
                tooltip.SetActive(true);
                Singleton<InputManager>.Instance.OnAnyTouch += Hide;
            }
            else
            {
                if(tooltip != null)
                {
                    tooltip.SetActive(false);
                }

                // Checked before unsubscribing, since the input singleton may already be gone
                // during teardown.
                if (Singleton<InputManager>.IsInstantiated)
                {
                    Singleton<InputManager>.Instance.OnAnyTouch -= Hide;
                }
            }
            _visible = !_visible;
        }
    }
}
