/*
 * When a collider whose GameObject has a Projectile enters the trigger, sets this object's
 * CharacterState to CoverEyes. It also adds this object's PlayableInstance to the
 * ProjectileManager singleton's potentialTargets.
 */
using JaltaTor;
using UnityEngine;

namespace JaltaTor
{
    public class ProjectileReactionTrigger : MonoBehaviour
    {
        private CharacterState characterState;
        private PlayableInstance playableInstance;

        /// <summary>
        /// Both components are read from this same GameObject, and the trigger handler uses them
        /// without null checks.
        /// </summary>
        private void Awake()
        {
            characterState = GetComponent<CharacterState>();
            playableInstance = GetComponent<PlayableInstance>();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(collision.GetComponent<Projectile>())
            {
                characterState.RequestState(ECharacterState.CoverEyes);

                // The Contains check stops repeated projectile entries from adding the same
                // instance twice.
                if (!Singleton<ProjectileManager>.Instance.potentialTargets.Contains(playableInstance))
                    Singleton<ProjectileManager>.Instance.potentialTargets.Add(playableInstance);
            }
        }
    }
}
