using UnityEngine;

namespace JaltaTor
{
    public class StateMachinePortal : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Runs on every entry to this animator state; if the game manager refuses the
            // alternate jump, it re-enters its own current state.
            if (!Singleton<GameManager>.Instance.ConfirmJumpToAlternateState())
            {
                Singleton<GameManager>.Instance.NavigateToState(Singleton<GameManager>.Instance.state);
            }
        }
    }
}
