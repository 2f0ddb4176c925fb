/*
 * Clears the Fidget animator integer to 0 whenever its state is entered.
 */
using UnityEngine;

public class FidgetComponant : StateMachineBehaviour 
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("Fidget", 0);
	}
}
