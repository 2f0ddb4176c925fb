/*
 * Panel shown at full opacity at once with no tween; it activates itself at Start.
 */
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
    public class UIRunningWheel : UIPanel
    {
		protected override Tween ShowTween
		{
			get
			{
				_canvasGroup.alpha = 1;
				return (null);
			}
		}

		private void Start()
		{
			this.gameObject.SetActive(true);
		}
	}

}
