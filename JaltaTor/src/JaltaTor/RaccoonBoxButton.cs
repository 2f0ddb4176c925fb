/*
 * Exposes the unlock Button for assignment in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
	public class RaccoonBoxButton : MonoBehaviour
	{
		#region Public Fields

		public Button unlockButton;

		#endregion
	}
}
