/*
 * Animator state hook that clears the CasingPowerUp bool on entry and asks PowerUpManager to
 * launch the selected power-up on exit.
 */
using UnityEngine;

public class ChangePowerCastionState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("CasingPowerUp", false);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The launch result is ignored, so the state exits the same way whether or not the
        // power-up was used.
        PowerUpManager.Instance.LaunchPowerUp();
    }
}
