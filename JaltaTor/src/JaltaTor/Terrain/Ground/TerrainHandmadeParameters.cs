/*
 * Holds a handmade terrain layout as a Unity asset: the distance between opponents, the player and
 * enemy archipelago parameters, the terrain dimensions, and a list of hand-placed spots for each
 * side. The base-class getters return the stored values as they are. The counting and gathering
 * methods walk every spot's elements in order and pick out one element type each. Characters come
 * from either side, stacks from both sides, and tokens from enemy spots only.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor.Terrain.Ground
{
	/// <summary>
	/// Adds the asset to the editor's create menu under the given path.
	/// </summary>
	[CreateAssetMenu(fileName = "TerrainHandmadeParameters", menuName = "Data/Terrain/Ground/Terrain/HandmadeParameters", order = 0)]
	public class TerrainHandmadeParameters : TerrainParameters
	{
		public SpotDataHandmade[] ArchipelagoPlayersSpots => _archipelagoPlayersSpots;
		public SpotDataHandmade[] ArchipelagoEnemiesSpots => _archipelagoEnemiesSpots;
		public TerrainDimensions Dimensions => _dimensions;

		[SerializeField]
		[HideInInspector]
		private float _opponentDistance;
		
		[SerializeField]
		[HideInInspector]
		private ArchipelagoHandmadeParameters _archipelagoPlayers;
		
		/// <summary>
		/// FormerlySerializedAs keeps assets saved under the old field name loading into this
		/// field.
		/// </summary>
		[FormerlySerializedAs("_archipelagoEnnemies")]
		[SerializeField]
		[HideInInspector]
		private ArchipelagoHandmadeParameters _archipelagoEnemies;
		
		/// <summary>
		/// Both spot arrays start empty, so a new asset gives zero characters and empty stack and
		/// token lists.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private SpotDataHandmade[] _archipelagoPlayersSpots = new SpotDataHandmade[0];
		
		[FormerlySerializedAs("_archipelagoEnnemiesSpots")]
		[SerializeField]
		[HideInInspector]
		private SpotDataHandmade[] _archipelagoEnemiesSpots = new SpotDataHandmade[0];
		
		[SerializeField]
		[HideInInspector]
		private TerrainDimensions _dimensions;

		private void OnValidate()
		{
			// Clamped in the editor so opponents can never overlap through a negative distance.
			if (_opponentDistance < 0)
			{
				_opponentDistance = 0;
			}
		}

		public override float GetOpponentDistance()
		{
			return _opponentDistance;
		}

		public override ArchipelagoParameters GetArchipelagoPlayers()
		{
			return _archipelagoPlayers;
		}
		
		public override ArchipelagoParameters GetArchipelagoEnemies()
		{
			return _archipelagoEnemies;
		}
		
		public int GetPlayersNumber()
		{
			// Player and enemy counts are taken separately, one from each side's spots.
			return GetCharactersNumber(_archipelagoPlayersSpots);
		}
		
		public int GetEnemiesNumber()
		{
			return GetCharactersNumber(_archipelagoEnemiesSpots);
		}

		/// <summary>
		/// Counts only Character elements across all spots; a spot may hold several characters.
		/// </summary>
		private int GetCharactersNumber(SpotDataHandmade[] archipelagoSpots)
		{
			int charactersNumber = 0;
			
			for (int s = 0; s < archipelagoSpots.Length; s++)
			{
				// Each spot's Elements array is read without a null check, so every spot must hold
				// an array.
				SpotElementHandmade[] elements = archipelagoSpots[s].Elements;

				foreach (SpotElementHandmade element in elements)
				{
					// Only Character elements are counted. For example, a spot holding Character,
					// Token, Character adds 2.
					switch (element.ElementType)
					{
						case SpotElementType.Character:
							charactersNumber++;
							break;
					}
				}
			}
			
			return charactersNumber;
		}

		/// <summary>
		/// Player stacks come first, then enemy stacks, in spot and element order.
		/// </summary>
		public List<GameObject> GetStacks()
		{
			// Each call builds a new list, so DefineProceduralSpots can remove stacks that find no
			// room without touching this asset's arrays.
			List<GameObject> stacks = new List<GameObject>();
			
			GetStacksInArchipelago(stacks, _archipelagoPlayersSpots);
			GetStacksInArchipelago(stacks, _archipelagoEnemiesSpots);
			
			return stacks;
		}

		private void GetStacksInArchipelago(List<GameObject> stacks, SpotDataHandmade[] archipelagoSpots)
		{
			for (int s = 0; s < archipelagoSpots.Length; s++)
			{
				SpotElementHandmade[] elements = archipelagoSpots[s].Elements;

				foreach (SpotElementHandmade element in elements)
				{
					switch (element.ElementType)
					{
						case SpotElementType.Stack:
							// The prefab is added unchecked; GetStackBounds in TerrainSpots later
							// fails on a null prefab.
							stacks.Add(element.StackPrefab);
							break;
					}
				}
			}
		}

		public List<string> GetTokens()
		{
			// Tokens are read only from the enemy spots; tokens placed on player spots are ignored
			// here.
			List<string> tokens = new List<string>();
			
			GetTokensInArchipelago(tokens, _archipelagoEnemiesSpots);
			
			return tokens;
		}

		private void GetTokensInArchipelago(List<string> tokens, SpotDataHandmade[] archipelagoSpots)
		{
			for (int s = 0; s < archipelagoSpots.Length; s++)
			{
				SpotElementHandmade[] elements = archipelagoSpots[s].Elements;

				foreach (SpotElementHandmade element in elements)
				{
					switch (element.ElementType)
					{
						case SpotElementType.Token:
							// Ids are added in spot and element order, and duplicates are kept.
							tokens.Add(element.TokenId);
							break;
					}
				}
			}
		}
	}
}
