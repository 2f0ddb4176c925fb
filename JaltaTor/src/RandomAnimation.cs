/*
 * On entering its state, sets RandomAnim to a whole number from 0 to animNumber minus 1.
 */
using UnityEngine;

public class RandomAnimation : StateMachineBehaviour 
{
	public int animNumber = 1;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		base.OnStateEnter (animator, stateInfo, layerIndex);

		animator.SetFloat ("RandomAnim", Random.Range(0, animNumber));
    }
}
