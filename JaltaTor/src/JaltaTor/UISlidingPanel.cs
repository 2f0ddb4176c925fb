/*
 * Slides a side group in and out while fading the panel's canvas group. Awake records the group's
 * resting position and computes a hidden position one group width or height away, chosen by
 * Direction. ShowTween snaps the group to that hidden point and tweens it home while fading in,
 * and HideTween reverses both.
 */
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
	public class UISlidingPanel : UIPanel
	{
		public GameObject SideGroup;

		public const Ease easeIN  = Ease.OutQuad;
		public const Ease easeOut = Ease.OutQuad;
		
		public bool					useCustomEase;
		public AnimationCurve		customEase;
		public EDirection			Direction;
		
		protected Vector3			sideOriginePos;
		protected Vector3			newPosition;

		public float timeToShow;

		protected override Tween ShowTween
		{
			get
			{
				// Fade time scales with the alpha still to gain: a panel already at alpha 0.5 with
				// FadeTime 0.4 fades in over 0.2 s.
				float FadeTime = (1.0f - _canvasGroup.alpha) * this.FadeTime;
				
				SideGroup.transform.localPosition = newPosition;

				Sequence sqce = DOTween.Sequence();
								
				sqce.Insert(0, _canvasGroup.DOFade(1.0f, FadeTime).SetEase(Ease.Linear));

				// customEase replaces the fixed OutQuad ease for the slide-in only when
				// useCustomEase is set; the slide-out always uses easeOut.
				if (!useCustomEase)
				{
					sqce.Join(DOTween.To(()     => SideGroup.transform.localPosition,
					                     x      => SideGroup.transform.localPosition = x,
					                     sideOriginePos, timeToShow).SetEase(easeIN));
				}
				else
				{
					sqce.Join(DOTween.To(()     => SideGroup.transform.localPosition,
					                     x      => SideGroup.transform.localPosition = x,
					                     sideOriginePos, timeToShow).SetEase(customEase));
				}
				

				return sqce;
			}
		}

		protected override Tween HideTween
		{
			get
			{
				float FadeTime = _canvasGroup.alpha * this.FadeTime;

				Sequence sqce = DOTween.Sequence();
				
				sqce.Insert(0, DOTween.To(()     => SideGroup.transform.localPosition,
				                     x      => SideGroup.transform.localPosition = x,
				                     newPosition, timeToShow).SetEase(easeOut));
				
				sqce.Join(_canvasGroup.DOFade(0, FadeTime).SetEase(Ease.Linear));
				
				return sqce;
			}
		}

		public override void Show()
		{
			base.Show();
		}

		protected override void Awake()
		{
			base.Awake();

			sideOriginePos = SideGroup.transform.localPosition;


			RectTransform rect = SideGroup.GetComponent<RectTransform>();

			// sizeDelta serves as the group's size: for LeftToRight, a group at x 0 with width 400
			// is hidden at x -400 and slides in from the left. If Direction matches none of the
			// four cases, newPosition stays Vector3.zero.
			switch (Direction)
			{
			case EDirection.LeftToRight:
				newPosition = new Vector3(sideOriginePos.x - rect.sizeDelta.x, sideOriginePos.y, sideOriginePos.z);
				break;
				
			case EDirection.RightToLeft:
				newPosition = new Vector3(sideOriginePos.x + rect.sizeDelta.x, sideOriginePos.y, sideOriginePos.z);
				break;
				
			case EDirection.TopToBottom:
				newPosition = new Vector3(sideOriginePos.x, sideOriginePos.y + rect.sizeDelta.y, sideOriginePos.z);
				break;
				
			case EDirection.BottomToTop:
				newPosition = new Vector3(sideOriginePos.x, sideOriginePos.y - rect.sizeDelta.y, sideOriginePos.z);
				break;
			}
		}
	}
}
