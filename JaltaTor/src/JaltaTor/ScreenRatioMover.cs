/*
 * Sets local position and scale by interpolating between 4:3 and 16:9 presets according to the
 * screen aspect ratio.
 */
using UnityEngine;

namespace JaltaTor
{
	public class ScreenRatioMover : MonoBehaviour
	{
		#region Public Methods

		public Vector3 position_16_9 = Vector3.zero;
		public Vector3 position_4_3 = Vector3.zero;
		public Vector3 scale_16_9 = Vector3.one;
		public Vector3 scale_4_3 = Vector3.one;

		#endregion

		#region Private Methods

		private void Awake()
		{
			float ratio_16_9    = 16.0f/9.0f;
			float ratio_4_3     = 4.0f/3.0f;
			// A ratio of 1.5 gives (1.5 − 1.333) / 0.444 ≈ 0.375. Vector3.Lerp clamps this to
			// 0..1, so wider or narrower screens use the end presets.
			float distance      = (ScreenInformation.Ratio - ratio_4_3)/(ratio_16_9 - ratio_4_3);
			transform.localPosition = Vector3.Lerp(position_4_3, position_16_9, distance);
			transform.localScale    = Vector3.Lerp(scale_4_3, scale_16_9, distance);
		}
		#endregion
	}
}
