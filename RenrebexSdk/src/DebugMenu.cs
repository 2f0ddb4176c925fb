using System.Collections.Generic;
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Holds the game's debug buttons by title; a button added again under the same title replaces
	/// the first.
	/// </summary>
	public class DebugMenu : MonoBehaviour
	{
		static readonly Dictionary<string, VesselDebugButton> buttons = new Dictionary<string, VesselDebugButton>();

		public static void AddDebugButton(string buttonText, VesselDebugButton.DebugButtonCallback clickCallback)
		{
			buttons[buttonText] = new VesselDebugButton { buttonText = buttonText, clickCallback = clickCallback };
		}

		/// <summary>
		/// Called with the title of the pressed button; an unknown title does nothing.
		/// </summary>
		public void _OnDebugButtonClicked(string buttonText)
		{
			VesselDebugButton button;
			if (buttons.TryGetValue(buttonText, out button))
			{
				button.FireClick();
			}
		}
	}
}
