/*
 * Copies the state configured on this animator state into the parent CharacterState component
 * whenever the state is entered.
 */
using UnityEngine;
using JaltaTor;

public class SynchronizeCharacterState : StateMachineBehaviour
{
    public ECharacterState relatedCharacterState;
    
    private CharacterState characterStateComponent;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (characterStateComponent == null)
        {
            characterStateComponent = animator.GetComponentInParent<CharacterState>();
        }

        // Without a CharacterState in the parents nothing is set, and the lookup repeats on the
        // next entry.
        if (characterStateComponent != null)
        {
            characterStateComponent.CurrentState = relatedCharacterState;
        }
    }
}
