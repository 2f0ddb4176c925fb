/*
 * Makes an explosive box that blows up when a player projectile's rigidbody enters its trigger,
 * plays the barrel destruction sound and destroys itself; its blast area is a circle.
 */
using UnityEngine;

namespace JaltaTor.Physics
{
	public class BoxExplosive : PhysicObjectBehaviour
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
			Vector3 gizmospos = transform.position;
			// The circle is centered on this object's position, not on the origin argument, with
			// radius settings.explosionRadius.
			Collider2D[] col = UnityEngine.Physics2D.OverlapCircleAll(gizmospos, settings.explosionRadius, (int)layermask);
			DebugExt.DrawCircle2D(gizmospos, settings.explosionRadius, Color.green, 5.0f, false);
			return col;
		}
	}
}
