/*
 * Picks random fidget animations for an idle state by setting the Fidget animator integer.
 */
using UnityEngine;

public class FidgetHandler : StateMachineBehaviour {

	public int fidgetNumber;

	public float fidgetMinFrequancy = 4;
	public float fidgetMaxFrequancy = 8;

	private float timeBeaforNextFidget;


	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		timeBeaforNextFidget = Random.Range(fidgetMinFrequancy, fidgetMaxFrequancy);

		// With a zero or negative minimum delay the fidget is chosen at once on entry instead of
		// by timer; Range's exclusive top needs the +1, so 3 gives 1 to 3.
		if (fidgetNumber > 0 && fidgetMinFrequancy <= 0f)
			animator.SetInteger("Fidget", Random.Range(1, fidgetNumber + 1));
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (fidgetNumber > 0 && fidgetMinFrequancy > 0f)
		{
			timeBeaforNextFidget -= Time.deltaTime;
			if (timeBeaforNextFidget <= 0f)
			{
				animator.SetInteger("Fidget", Random.Range(1, fidgetNumber + 1));
				// After a fidget the wait is a fixed 1 second, not a new random delay.
				timeBeaforNextFidget = 1f;
			}
		}
	}
}
