/*
 * Runs the same game-state check as FSMCheckGameState, and on exit reports
 * ProjectileManager.hitTarget.Count as a hit count to the analytics recorder.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMCheckGameStatePlayer : FSMCheckGameState
    {
        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            base.OnStateExit( animator, stateInfo, layerIndex );

            Singleton<AnalyticsBattleRecorderManager>.Instance.Hit( Singleton<ProjectileManager>.Instance.hitTarget.Count );
        }
    }
}
