/*
 * On entering its state, drops animator layer 1 to zero weight.
 */
using UnityEngine;

public class StopLookProjectile : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        animator.SetLayerWeight (1, 0f);
    }
}
