/*
 * When a 2D collider enters this trigger, only the first matching owner is handled: a physics
 * object, then a playable instance, is found on the collider or its parents and destroyed.
 */
using UnityEngine;
using JaltaTor.Physics;

namespace JaltaTor
{
    public class DestructiveOutOfFieldTrigger : MonoBehaviour 
    {
        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.GetComponentInParent<PhysicObjectBehaviour>() != null)
            {
                collision.GetComponentInParent<PhysicObjectBehaviour>().ForceDestroy();
            }
            else if (collision.GetComponentInParent<PlayableInstance>() != null)
            {
                collision.GetComponentInParent<PlayableInstance>().ForceDestroy();
            }
            else if (collision.GetComponent<Projectile>() != null)
            {
                collision.GetComponent<Projectile>().ReturnToPool();
            }
        }
    }
}
