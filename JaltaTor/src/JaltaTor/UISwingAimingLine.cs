/*
 * Shows and hides the panel instantly by setting the canvas group alpha inside the tween getters
 * and returning null instead of a tween.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class UISwingAimingLine : UIPanel
    {
            protected override Tween ShowTween
            {
                get
                {
                    this._canvasGroup.alpha = 1;
                    return null;
                }
            }

            protected override Tween HideTween
            {
                get
                {
                    this._canvasGroup.alpha = 0;
                    return null;
                }
            }
    }   
}
