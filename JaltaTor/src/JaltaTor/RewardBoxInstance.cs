/*
 * Scene component that holds a chest Animator and the redMarckGroup CanvasGroup, both set in the
 * Inspector, for other code to use.
 */
using UnityEngine;

namespace JaltaTor
{
    public class RewardBoxInstance : MonoBehaviour
    {
        public CanvasGroup redMarckGroup;
        public Animator ChestAnimator;
    }
}
