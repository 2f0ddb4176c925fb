/*
 * Checks 2D trigger entries for objects on the "Player Projectile" layer that carry a Projectile
 * component.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JaltaTor
{
    public class TriggerToken : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Player Projectile"))
            {
                if (collision.gameObject.GetComponent<Projectile>() != null)
                {
                }
            }
        }
    }
}
