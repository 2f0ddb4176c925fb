/*
 * A labelled debug button; FireClick runs its callback, or does nothing if none is set.
 */
using UnityEngine;

namespace Renrebex.Sdk
{
	public class VesselDebugButton
	{
		public string buttonText;
		public DebugButtonCallback clickCallback;

		public delegate void DebugButtonCallback();

		public void FireClick()
		{
			if (clickCallback != null)
			{
				clickCallback();
			}
		}
	}
}
