/*
 * Runs a slide of an image across the panel as its show tween. The image starts one width off one
 * side and moves to one width past the other side, moving leftward when isRightToLeft is true.
 */
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
	public class UIFatalityTransition : UIPanel
	{
        public RectTransform image;
        public bool isRightToLeft = true;
        public float tweenDuration = 0.2f;

        protected override Tween ShowTween
        {
            get
            {
                _canvasGroup.alpha = 1;

                float width = image.rect.width;
                int direction = isRightToLeft ? -1 : 1;

                // With isRightToLeft true, direction is -1: a 300-wide image starts at x = 300 and
                // tweens to x = -300, and y and z stay unchanged.
                image.localPosition = new Vector3(-direction * width, image.localPosition.y, image.localPosition.z);
                return image.DOLocalMoveX(direction * width, tweenDuration);
            }
        }
    }
}
