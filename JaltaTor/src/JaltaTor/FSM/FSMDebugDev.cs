/*
 * Only logs that the debug state is not allowed. It never calls a continue method, so the machine
 * stays in this state.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMDebugDev : StateMachineDefaultBehaviour, IStateMachineGate
    {
        public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );
            JALNERIA.Log( "Debug state not allowed" );
        }
    }
}
