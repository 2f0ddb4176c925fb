/*
 * Sliding panel with the start-game buttons: it shows either the boss or the standard fight button
 * and requests the start-game state on click. Show re-enables both buttons each time, then
 * disables them while an unfinished menu tutorial step asks for it.
 */
using UnityEngine;

namespace JaltaTor
{
	public class UIGoButtonPanel : UISlidingPanel, IFocusable {
		public GameObject bossFightButton;
		public GameObject standardFightButton;

		/// <summary>
		/// After each call exactly one of the two buttons is active.
		/// </summary>
		public void ToogleBossFightButton(bool active){
			bossFightButton.SetActive(active);
			standardFightButton.SetActive(!active);
		}

		public void OnGoButton()
		{
			Singleton<UIMenuManager>.Instance.OnStartGameStateRequested?.Invoke();
			Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
		}

		public override void Show()
		{
			base.Show();			
			// During the first-time intro the buttons keep whatever state they already had.
			if (Singleton<DataManager>.Instance.PlayerData.FirstTimeIntro())
				return;
				
			bossFightButton.GetComponent<ButtonBehavior>().SetInteractable(true);
			standardFightButton.GetComponent<ButtonBehavior>().SetInteractable(true);

			// Tints the standard button's nested image (first child of first child) with the boss
			// button's normal colour, undoing a disabled tint left by an earlier Show.
			standardFightButton.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().color = bossFightButton.GetComponent<UnityEngine.UI.Button>().colors.normalColor;
			
			if (!Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted() && Singleton<TutoManager>.Instance.IsMtsUIValid()){
				if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().DisableGoBtn){
					bossFightButton.GetComponent<ButtonBehavior>().SetInteractable(false);
					standardFightButton.GetComponent<ButtonBehavior>().SetInteractable(false);
					standardFightButton.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().color = ButtonBehavior.DisableColor;
				}
			}
		}

        /// <summary>
        /// index is ignored; the standard fight button is the focus point.
        /// </summary>
        public Vector2 GetFocusableElement(int index = 0)
        {
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(standardFightButton.transform.position);
        }
    }
}
