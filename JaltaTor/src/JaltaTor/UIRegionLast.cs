/*
 * Runs the show animation for a two-part region panel: the main side group fades and slides in
 * over the first half of timeToShow, then a second group switches on and slides in over the second
 * half. Awake records the second group's resting position and a start position one panel size
 * away, and Hide switches that group off again. Home sends the menu back to the first region by
 * stepping the carousel left until its index is 0.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class UIRegionLast : UISlidingPanel
    {
        /// <summary>
        /// Resting local position of OtherSideGroup, captured in Awake; its slide ends here.
        /// </summary>
        protected Vector3 OthersideOriginePos;
        /// <summary>
        /// Start point of that slide, one RectTransform size away from the resting position.
        /// </summary>
        protected Vector3 OthernewPosition;

        public GameObject OtherSideGroup;

        public override void Hide()
        {
            base.Hide();

            OtherSideGroup.SetActive(false);
        }

        protected override Tween ShowTween
        {
            get
            {
                // Fade time scales with how far the panel is from opaque, e.g. alpha 0.25 with
                // FadeTime 0.4 gives 0.3 seconds.
                var fadeInDuration = (1f - _canvasGroup.alpha) * FadeTime;
                var halfTime = timeToShow / 2f;

                // Reading this property moves the group to its start position at once, before the
                // sequence plays.
                SideGroup.transform.localPosition = newPosition;

                Sequence sequence = DOTween.Sequence();
                sequence.Insert(0f, DOTweenModuleUI.DOFade(_canvasGroup, 1f, fadeInDuration).SetEase(Ease.Linear));

                var sideTween = DOTween.To(() => SideGroup.transform.localPosition, x => SideGroup.transform.localPosition = x, sideOriginePos, halfTime);
                if (!useCustomEase)
                    sequence.Join(sideTween.SetEase(Ease.OutQuad));
                else
                    sequence.Join(sideTween.SetEase(customEase));

                // The second group stays inactive until halfTime, e.g. 0.5 s when timeToShow is 1,
                // and its slide then fills the remaining half.
                sequence.InsertCallback(halfTime, () => OtherSideGroup.SetActive(true));
                OtherSideGroup.transform.localPosition = OthernewPosition;

                var otherSideTween = DOTween.To(() => OtherSideGroup.transform.localPosition, x => OtherSideGroup.transform.localPosition = x, OthersideOriginePos, halfTime);
                if (!useCustomEase)
                    sequence.Insert(halfTime, otherSideTween.SetEase(Ease.OutQuad));
                else
                    sequence.Insert(halfTime, otherSideTween.SetEase(customEase));

                return sequence;
            }
        }

        public void Home()
        {
            Singleton<UIMenuManager>.Instance.OnLastRequested?.Invoke();
            Singleton<ProgressionSystem>.Instance.SetSelectedRegion(0);

            BuildingCarouselManager carousel = Singleton<BuildingCarouselManager>.Instance;
            // The loop ends only when the carousel reports index 0, so it depends on GoLeft
            // changing _currentRegionIndex.
            while (carousel._currentRegionIndex != 0)
                carousel.GoLeft();

            Singleton<CurrentCharacterMenu>.Instance.HubShift(false);
        }

        protected override void Awake()
        {
            base.Awake();
            OthersideOriginePos = OtherSideGroup.transform.localPosition;

            Vector2 size = OtherSideGroup.GetComponent<RectTransform>().sizeDelta;

            switch (Direction)
            {
                case EDirection.LeftToRight:
                    // Example for LeftToRight: a rest position of (100, 0, 0) and a width of 300
                    // give a start at (-200, 0, 0).
                    OthernewPosition = OthersideOriginePos + new Vector3(-size.x, 0f, 0f);
                    break;
                case EDirection.RightToLeft:
                    OthernewPosition = OthersideOriginePos + new Vector3(size.x, 0f, 0f);
                    break;
                case EDirection.TopToBottom:
                    OthernewPosition = OthersideOriginePos + new Vector3(0f, size.y, 0f);
                    break;
                case EDirection.BottomToTop:
                    OthernewPosition = OthersideOriginePos + new Vector3(0f, -size.y, 0f);
                    break;
            }

            // Stays hidden until ShowTween's callback turns it on.
            OtherSideGroup.SetActive(false);
        }
    }
}
