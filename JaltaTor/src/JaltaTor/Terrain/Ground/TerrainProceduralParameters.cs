/*
 * Procedural terrain settings: the opponent distance comes from a range, and each side's
 * archipelago from its own procedural parameters asset. These are returned through the base
 * accessors, so callers can treat procedural and handmade parameters alike.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor.Terrain.Ground
{
	[CreateAssetMenu(fileName = "TerrainProceduralParameters", menuName = "Data/Terrain/Ground/Terrain/ProceduralParameters", order = 0)]
	public class TerrainProceduralParameters : TerrainParameters
	{
		/// <summary>
		/// With the default 0-to-0 range, every opponent distance is 0 until the range is set in
		/// the asset.
		/// </summary>
		[SerializeField]
		private RangeFloat _opponentDistance = new RangeFloat(0, 0);
		
		[SerializeField]
		private ArchipelagoProceduralParameters _archipelagoPlayers;
		
		/// <summary>
		/// Loads values stored under the field name _archipelagoEnnemies into this field.
		/// </summary>
		[FormerlySerializedAs("_archipelagoEnnemies")]
		[SerializeField]
		private ArchipelagoProceduralParameters _archipelagoEnemies;

		/// <summary>
		/// Each call reads the range's RandomValue, so repeated calls are not guaranteed to return
		/// the same distance.
		/// </summary>
		public override float GetOpponentDistance()
		{
			return _opponentDistance.RandomValue;
		}

		public override ArchipelagoParameters GetArchipelagoPlayers()
		{
			return _archipelagoPlayers;
		}
		
		public override ArchipelagoParameters GetArchipelagoEnemies()
		{
			return _archipelagoEnemies;
		}
	}
}
