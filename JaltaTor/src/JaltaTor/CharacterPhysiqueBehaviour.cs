/*
 * Links a character's Rigidbody2D to its PlayableInstance state. Init stores both and sets the
 * mass, and collision, trigger and DoUpdate checks turn body speed into falling, sliding and
 * drowning events. While the body moves at 0.4 or more and no hit state is current, DoUpdate
 * requests HitLeg and marks the character falling. Once speed drops below 0.4, or a collision
 * comes in under 1, it requests Falling and clears the flags. Steep ground or platform contacts
 * while falling start sliding, and leaving contact ends it. DoUpdate is not a Unity message, so it
 * runs only when other code calls it.
 */
using UnityEngine;

namespace JaltaTor
{
    public class CharacterPhysiqueBehaviour : MonoBehaviour
    {
        public Rigidbody2D RigidBody => _rigidbody2D;

        private Rigidbody2D _rigidbody2D;
        private PlayableInstance _playableInstance;

        /// <summary>
        /// Call this before the other methods; it takes the Rigidbody2D from this same GameObject.
        /// </summary>
        public void Init(PlayableInstance a_playableInstance, float a_mass)
        {
            _playableInstance = a_playableInstance;

            _rigidbody2D = GetComponent<Rigidbody2D>();
            RigidBody.mass = a_mass;
        }

        public void RestPhysique()
        {
            _rigidbody2D.velocity = Vector2.zero;
            _rigidbody2D.simulated = true;
        }

        public void DisablePhysique()
        {
            RigidBody.simulated = false;
        }

        /// <summary>
        /// The impulse acts along world x, so positive power pushes right and negative pushes left;
        /// the call is skipped before Init.
        /// </summary>
        public void AddKnockBack(float power)
        {
            if (RigidBody != null)
            {
                RigidBody.AddForce(power * Vector2.right, ForceMode2D.Impulse);
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (_playableInstance == null || _playableInstance.CharacterState == null)
            {
                return;
            }

            if (_playableInstance.CharacterState.IsFalling)
            {
                // A collision at under 1 unit per second while falling counts as coming to rest,
                // whatever the body hit.
                if (RigidBody.velocity.magnitude < 1f)
                {
                    _playableInstance.CharacterState.RequestState(ECharacterState.Falling);
                    _playableInstance.CharacterState.IsFalling = false;
                }
                else if (collision.gameObject.layer == LayerMask.NameToLayer("Ground") ||
                         collision.gameObject.layer == LayerMask.NameToLayer("Platform"))
                {
                    // A contact normal whose dot with up is below 0.9 means the surface tilts more
                    // than about 26 degrees. A 45 degree slope gives about 0.71 and starts
                    // sliding, while flatter ground does not.
                    if (Vector2.Dot(collision.GetContact(0).normal, Vector2.up) < 0.9f)
                    {
                        _playableInstance.CharacterState.IsSliding = true;
                        _playableInstance.CharacterState.RequestState(ECharacterState.Sliding);
                    }
                }
            }
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            // Collision and trigger handling is skipped while HandleBySequence is set.
            if (_playableInstance != null && !_playableInstance.HandleBySequence)
            {
                if (_playableInstance.CharacterState.IsSliding && _playableInstance.CharacterState.IsFalling)
                {
                    _playableInstance.CharacterState.IsSliding = false;
                    _playableInstance.CharacterState.StopState(ECharacterState.Sliding);
                }
            }
        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (_playableInstance != null && !_playableInstance.HandleBySequence)
            {
                if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
                {
                    const float depthDrown = 0.6f;
                    // Depth is the water object's y minus this object's y. For example, 1.7 passes
                    // the 0.6 limit and is cast to 1, while 0.9 also passes but is cast to 0.
                    float deepth = other.transform.position.y - transform.position.y;
                    if (deepth >= depthDrown)
                    {
                        _playableInstance.SwimAndKillMylself((int)deepth);
                    }
                }
            }
        }

        public void DoUpdate()
        {
            if (_playableInstance == null)
            {
                return;
            }

            // A dead character never settles through this branch and falls to the else branch
            // instead.
            if (_playableInstance.CharacterState.IsFalling && !_playableInstance.IsDead)
            {
                if (RigidBody.velocity.magnitude < 0.4f)
                {
                    _playableInstance.CharacterState.RequestState(ECharacterState.Falling);
                    _playableInstance.CharacterState.StopState(ECharacterState.Sliding);
                    _playableInstance.CharacterState.IsFalling = false;
                    _playableInstance.CharacterState.IsSliding = false;
                }
            }
            else if (_playableInstance.CharacterState.CurrentState != ECharacterState.HitLeg &&
                     _playableInstance.CharacterState.CurrentState != ECharacterState.HitBody &&
                     _playableInstance.CharacterState.CurrentState != ECharacterState.HitHead)
            {
                if (RigidBody.velocity.magnitude >= 0.4f)
                {
                    _playableInstance.CharacterState.RequestState(ECharacterState.HitLeg);
                    _playableInstance.CharacterState.IsFalling = true;
                }
            }
        }
    }
}
