/*
 * Help-gesture panel whose Hide first sets every animator bool named after an EHelp value to
 * false, then hides.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    public class UIHelpGesture : UIPanel
    {
        public Animator anim;
        public RectTransform help;

        public AnimationClip animationClipForDuration;

        public override void Hide()
        {
            string[] names = Enum.GetNames(typeof(EHelp));
            for (int i = 0; i < names.Length; i++)
            {
                anim.SetBool(names[i].ToString(), false);
            }

            base.Hide();
        }
    }
}
