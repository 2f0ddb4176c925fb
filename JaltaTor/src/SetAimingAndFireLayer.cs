/*
 * Turns off layers 2 and 3 while its state runs, then turns layer 2 back to full weight on exit
 * without restoring layer 3.
 */
using UnityEngine;

public class SetAimingAndFireLayer : StateMachineBehaviour
{
    public override void OnStateEnter(
        Animator animator, 
        AnimatorStateInfo stateInfo,
        int layerIndex,
        UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        animator.SetLayerWeight(2, 0);
        animator.SetLayerWeight(3, 0);
        base.OnStateEnter(animator, stateInfo, layerIndex, controller);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        
        animator.SetLayerWeight(2, 1);
    }
}
