/*
 * Clears the Aiming animator flag as soon as its state is entered, before the base call.
 */
using UnityEngine;

public class ResetAiming : StateMachineBehaviour
{
    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo, 
        int layerIndex,
        UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        animator.SetBool("Aiming", false);

        base.OnStateEnter(animator, stateInfo, layerIndex, controller);
    }
}
