/*
 * Makes a dirt physics object that takes one impulse of the blown force when blown; in play mode
 * only, Awake caches a layer mask and the rigidbody of its first child collider.
 */
using UnityEngine;

namespace JaltaTor.Physics
{
	public class Dirt : PhysicObjectBehaviour
	{
		const string PROJECTILE = "Player Projectile";
		LayerMask _layerMaskProjectile;
		Rigidbody2D _rb;
		private const float FLYINGOBJECTMASS = 0.5f;


		protected override void Awake()
		{
			base.Awake();

			if (Application.isPlaying)
			{
				_layerMaskProjectile = LayerMask.GetMask("DeadPlaybaleInstance") | LayerMask.GetMask("Enemy") | LayerMask.GetMask("PhysicsObject");
				_rb = GetComponentInChildren<Collider2D>().attachedRigidbody;
			}
		}

		protected override void OnPhysicObjectBlown()
		{
			// The _blown check keeps a second blow from adding another impulse.
			if (!_blown)
			{
				base.OnPhysicObjectBlown();
				var rigidBody2d = gameObject.GetComponent<Rigidbody2D>();
				rigidBody2d.AddForce(_blownForce, ForceMode2D.Impulse);
				_blown = true;
			}
		}

		Quaternion originalrotation;
	}
}
