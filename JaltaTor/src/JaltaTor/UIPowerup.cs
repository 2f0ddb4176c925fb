/*
 * Handles the two buttons of the power-up panel. Launch raises UIGameManager's OnPowerUpLaunched
 * event and cancel raises OnPreviousButton; each then plays its own open or close UI sound.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace JaltaTor
{
	public class UIPowerup : UIPanel
	{
		public void LaunchButton()
		{
			Singleton<UIGameManager>.Instance.OnPowerUpLaunched.Invoke();
			Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
		}

		public void CancelButton()
		{
			Singleton<UIGameManager>.Instance.OnPreviousButton.Invoke();
			Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonClose);
		}
	}
}
