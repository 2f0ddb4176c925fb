/*
 * Base asset for terrain builds: holds the optional fixed seed read by TerrainGround, plus the
 * opponent distance and archipelago settings each subclass must supply.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
	public abstract class TerrainParameters : ScriptableObject
	{
		public bool UseSeed => _useSeed;
		public int SeedValue => _seedValue;
		
		/// <summary>
		/// When false, SeedValue is ignored and TerrainGround draws a random seed instead.
		/// </summary>
		[SerializeField] private bool _useSeed;
		[SerializeField] private int _seedValue;

		public abstract float GetOpponentDistance();
		public abstract ArchipelagoParameters GetArchipelagoPlayers();
		public abstract ArchipelagoParameters GetArchipelagoEnemies();
	}
}
