/*
 * Animator state behaviour that turns animator layer 2 fully on when its state is entered; leaving
 * the state changes nothing, so the weight stays at 1.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class AimingLayerActivation : StateMachineBehaviour
{
    public override void OnStateEnter(
        Animator animator, 
        AnimatorStateInfo stateInfo, 
        int layerIndex,
        UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex, controller);
        
        animator.SetLayerWeight(2, 1);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
