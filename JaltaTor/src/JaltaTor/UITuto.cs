/*
 * Tutorial panel that, on Hide, clears its Point animation and zeroes canvas alpha before hiding.
 */
using UnityEngine;

namespace JaltaTor
{
    public class UITuto : UIPanel
    {
        public Animator anim;
        public GameObject hand;

        public override void Hide()
        {
            anim.SetBool("Point", false);
            _canvasGroup.alpha = 0;
            base.Hide();
        }
    }
}
