/*
 * Plays the victory sequence. It starts the dancing camera on the owner, takes the owner's rigid
 * body out of the physics simulation, starts the victory dance, stops looping effects and plays
 * the win music once. It continues only after the camera reports that it has recentered.
 */
using UnityEngine;
using System.Collections;

namespace JaltaTor.FSM
{
    public class FSMDancing : GameStateMachinePanel
    {
        public override void OnStateEnter( Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex )
        {
            base.OnStateEnter( animator, animatorStateInfo, layerIndex );

            Singleton<CameraManager>.Instance.SpecCam( ECameraId.Dancing, Singleton<PlayerManager>.Instance.GetOwner().transform.position, 1.5f, 0.3f, 0.7f );
            // Setting simulated to false removes the body from the physics simulation, so physics
            // no longer moves the owner during the dance.
            Singleton<PlayerManager>.Instance.GetOwner().GetComponent<CharacterPhysiqueBehaviour>().RigidBody.simulated = false;
            Singleton<PlayerManager>.Instance.DanceVictory();

            Singleton<SoundManager>.Instance.StopSfxLoop(); 
            Singleton<SoundManager>.Instance.PlayMusicOnce(Singleton<SoundManager>.Instance.GameplaySfx.CharacterWin);
            Singleton<CoroutineManager>.Instance.StartCoroutine(WaitForCamera());
        }

        private IEnumerator WaitForCamera()
        {
            yield return new WaitUntil(() => Singleton<CameraManager>.Instance.IsRecentered);
            OnContinue();
        }

        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
