/*
 * When its animator state is entered, reports relatedCharacterState to the
 * AnimalMenuAnimationControlleur on or above the animator, which raises that controller's
 * OnAnimalStateEnter. The lookup is cached once found and retried while missing.
 */
using UnityEngine;

namespace JaltaTor
{
    public class SyncroniseAnimalAnimationState : StateMachineBehaviour
    {
		public EAnimalMenuAnimationState relatedCharacterState;

		private AnimalMenuAnimationControlleur characterStateComponent;

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	    {
			if (characterStateComponent == null)
			{
				characterStateComponent = animator.GetComponentInParent<AnimalMenuAnimationControlleur>();
			}
			if (characterStateComponent != null)
			{
				characterStateComponent.CurrentState = relatedCharacterState;
			}
	        
	    }
	}
}
