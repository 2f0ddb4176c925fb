/*
 * Makes a physics object that explodes when a rigidbody on the player projectile layer enters its
 * trigger and canExplode is set; the explosion plays a barrel destruction sound and destroys the
 * object, and its blast area is a square resting on the origin.
 */
using UnityEngine;

namespace JaltaTor.Physics
{
	public class Barrel : PhysicObjectBehaviour
	{
		protected override void OnPhysicObjectExplosion()
		{
			if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
			{
				Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomStackDestroyBarrelSfx());
				OnPhysicObjectDestroy(null);
			}
		}

		void OnTriggerEnter2D(Collider2D col)
		{
			if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this) && settings.canExplode && col.attachedRigidbody != null && col.attachedRigidbody.gameObject.layer == LayerMask.NameToLayer(PlayerProjectileController.PROJECTILE))
			{
				Explode(gameObject);
			}
		}

		protected override Collider2D[] ExplosionAOE(Vector3 origin, float size, LayerMask layermask)
		{
			// Raising the center by half the radius puts the box's bottom edge on the origin:
			// radius 4 at (0,0) covers x from -2 to 2 and y from 0 to 4.
			Vector3 gizmospos = origin + new Vector3(0, settings.explosionRadius / 2, 0);
			Vector2 gizmosSize = new Vector2(settings.explosionRadius, settings.explosionRadius);
			Collider2D[] col = UnityEngine.Physics2D.OverlapBoxAll(gizmospos, gizmosSize, 0, (int)layermask);
			DebugExt.DrawBox2D(gizmospos, gizmosSize, Color.green, 5.0f, false);
			return col;
		}
	}
}
