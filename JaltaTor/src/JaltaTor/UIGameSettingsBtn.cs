/*
 * Sliding panel holding the settings button: a click requests the settings menu state and plays
 * the open sound. As a focus target, it reports the options button's screen position.
 */
using UnityEngine;

namespace JaltaTor
{
	public class UIGameSettingsBtn : UISlidingPanel, IFocusable {
		public GameObject OptionsBtn;
		public void OnGameSettingsButton()
		{
			Singleton<UIMenuManager>.Instance.OnSettingStateRequested?.Invoke();
			Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
		}

        public Vector2 GetFocusableElement(int i = 0)
        {
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(OptionsBtn.transform.position);
        }
    }
}
