/*
 * Declares a hit call that takes a collider, damage, impact point and radius, plus ForceDestroy.
 */
using UnityEngine;

namespace JaltaTor
{
	public interface IDestructible
	{
		void Hit(Collider2D touchedCollider, float damage, Vector3 impactPosition, float radius);
		void ForceDestroy();
	}
}
