/*
 * Slides a right-side group in from 1150 units right of its resting position while fading the
 * panel in, and back out while fading it out. Awake stores the resting position before any tween
 * runs. Both tweens take their slide duration from BuildingCarouselManager's timeToShow and scale
 * the fade time by the alpha left to change.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace JaltaTor
{
	public class UITutoBuilderHalf : UIPanel
	{
		public GameObject		rightSideGroup;

		private Vector3			sideOriginePos;

		protected override Tween ShowTween
		{
			get
			{
				float t = Singleton<BuildingCarouselManager>.Instance.timeToShow;
				float FadeTime = (1.0f - _canvasGroup.alpha) * this.FadeTime;

				rightSideGroup.transform.localPosition = new Vector3(sideOriginePos.x + 1150, sideOriginePos.y, sideOriginePos.z);

				Sequence sqce = DOTween.Sequence();
				
				sqce.Insert(0,  _canvasGroup.DOFade(1.0f, FadeTime).SetEase(Ease.Linear));
				
				sqce.Join(DOTween.To(()     => rightSideGroup.transform.localPosition,
				                     x      => rightSideGroup.transform.localPosition = x,
				                     sideOriginePos, t));
				
				return sqce;
			}
		}
		
		protected override Tween HideTween
		{
			get
			{	
				// An alpha of 1 with FadeTime 0.3 gives a 0.3 s fade-out, while an alpha of 0
				// makes the fade instant.
				float FadeTime 	        = _canvasGroup.alpha * this.FadeTime;
				float t = Singleton<BuildingCarouselManager>.Instance.timeToShow;
				
				Sequence sqce = DOTween.Sequence();
				
				sqce.Insert(0, DOTween.To(()     => rightSideGroup.transform.localPosition,
				                          x      => rightSideGroup.transform.localPosition = x,
				                          new Vector3(sideOriginePos.x + 1150, sideOriginePos.y, sideOriginePos.z), t));
				
				sqce.Join(_canvasGroup.DOFade(0, FadeTime).SetEase(Ease.Linear));
				
				return sqce;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();

			sideOriginePos          = rightSideGroup.transform.localPosition;
		}
	}
}
