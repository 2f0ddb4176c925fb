/*
 * When a collider on the "Player Projectile" layer enters this trigger and its Projectile has
 * TapAbilityData, raises ProjectileManager's OnTapRequested event. The ?. skips the call when no
 * handler is subscribed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JaltaTor
{
    public class TriggerTap : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Player Projectile"))
            {
                if (collision.gameObject.GetComponent<Projectile>() != null &&
                    collision.gameObject.GetComponent<Projectile>().TapAbilityData != null)
                {
                    Singleton<ProjectileManager>.Instance.OnTapRequested?.Invoke();
                }
            }
        }
    }
}
