/*
 * A physics object that, when set to explode only on raccoon collision, explodes as soon as an
 * enemy's rigidbody enters its trigger. After exploding it hides and removes itself through the
 * base destroy coroutine.
 */
using UnityEngine;

namespace JaltaTor.Physics
{
    public class Mine : PhysicObjectBehaviour
    {


        protected override void OnPhysicObjectExplosion()
        {
            // Unregistering happens inside the coroutine, so this check also stops a second
            // destroy.
            if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
                OnPhysicObjectDestroy(null);

        }


        private void OnTriggerEnter2D(Collider2D col)
        {
            if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
                if (settings.canExplode && settings.ExplodeOnRaccoonCollisionOnly && col.attachedRigidbody != null)

                    if (Singleton<EnemyManager>.Instance.isEnemy(col.attachedRigidbody.gameObject))
                    {

                        // Hides the first child before exploding.
                        transform.GetChild(0).gameObject.SetActive(false);

                        Explode(gameObject);
                    }
        }


    }
}
