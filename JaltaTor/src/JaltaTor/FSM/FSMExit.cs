/*
 * Leaves the battle. It sets OnBackToMenu to null, which drops every subscriber, hides the
 * animator's GameObject and jumps to the main menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM
{
    public class FSMExit : StateMachineDefaultBehaviour
    {
        public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            Singleton<UIGameManager>.Instance.OnBackToMenu = null;
            animator.gameObject.SetActive( false );
            JumpInterScene( StateMachineState.MENU_MAINMENU );
        }
    }
}
