/*
 * Makes a box that, once blown, loses settings.damage of life per collision and is destroyed at
 * zero life, with optional particle effects. Hits and destruction act only while the
 * PhysicObjectsManager has it registered.
 */
using UnityEngine;

namespace JaltaTor.Physics
{
	public class Box : PhysicObjectBehaviour
	{
		protected override void OnPhysicObjectHit()
		{
			if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
			{
				base.OnPhysicObjectHit();
				Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomStackDestroyBoxSfx());
			}
		}

		protected override void OnPhysicObjectBlown()
		{
			base.OnPhysicObjectBlown();
			Rigidbody2D rigidBody2d = this.gameObject.GetComponent<Rigidbody2D>();
			_blown = true;
			rigidBody2d.AddForce(_blownForce, ForceMode2D.Impulse);
		}

		protected override void OnPhysicObjectDestroy(Collision2D collision)
		{
			if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
			{
				if (settings.explosionVFx)
				{
					foreach (var go in settings.explosionVFx.Explosion)
					{
						GameObject pvfx = Singleton<ObjectSpawner>.Instance.Spawn(go, null);
						pvfx.transform.position = GetComponentInChildren<SpriteRenderer>().bounds.center;
						var fwd = transform.up;
						// Turns the effect to match the box's up vector: up (0,1) gives 90 - 90 =
						// 0 degrees, and up (1,0) gives 0 - 90 = -90 degrees.
						pvfx.transform.Rotate(Vector3.forward, Mathf.Atan2(fwd.y, fwd.x) * 180.0f / Mathf.PI - 90);
						pvfx.transform.localScale = go.transform.localScale;
						pvfx.name = "physicvfx - " + pvfx.gameObject.name;
						ParticleSystem ps = pvfx.GetComponentInChildren<ParticleSystem>();
						ps.Play();
						if(this.gameObject && ps)
						{
							// Each effect is despawned after one run of its particle system's main
							// duration.
							Singleton<ObjectSpawner>.Instance.Destroy(pvfx, ps.main.duration);
						}
					}
				}
				if(this.gameObject)
				{
					Singleton<ObjectSpawner>.Instance.Destroy(this.gameObject);
				}
			}
		}

		override protected void OnCollisionEnter2D(Collision2D col)
		{
			if (_blown)
			{
				// Life only drops after a blow; with life 3 and damage 1, the third collision
				// destroys the box.
				_life -= settings.damage;

				if (_life <= 0)
				{
					OnPhysicObjectDestroy(col);
				}
			}
			base.OnCollisionEnter2D(col);
		}
	}
}
