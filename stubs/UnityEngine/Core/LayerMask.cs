// Stand-in for the Unity engine, written for this project: the layer names the game uses, over Unity's
// built-in layers (0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Ground", "Platform", "Player", "Enemy",
			"Player Projectile", "PhysicsObject", "PhysicsBomb", "DeadPlaybaleInstance", "DeadProjectile",
			"DisableProjectile", "OutOfStage", "SeaWall", "Coin",
		};

		int m_Mask;
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames) { int layer = NameToLayer(n); if (layer >= 0) mask |= 1 << layer; }
			return mask;
		}
	}
}
