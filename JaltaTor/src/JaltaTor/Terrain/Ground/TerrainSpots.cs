/*
 * Turns generated terrain data into world positions for player characters, enemy characters,
 * tokens and stacks. Both entry points first list the usable spots of each archipelago, flat
 * island edges first and then platforms, each with a position, a width and a ceiling height. The
 * procedural path fills those spots by search: characters and tokens get a first and a second
 * pass, and stacks go wherever they fit. The handmade path places exactly the elements each
 * handmade spot names. Each path then resolves every placed element to a position and stores it in
 * arrays read through the public getters, indexed in placement order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor.Terrain.Ground
{
	public class TerrainSpots
	{
		public int GetPlayerSpotsNumber => _playerSpots.Length;
		private Vector2[] _playerSpots;
		
		/// <summary>
		/// Valid indices run from 0 to GetPlayerSpotsNumber - 1; the other getters follow the same
		/// rule for their own arrays.
		/// </summary>
		public Vector2 GetPlayerSpot(int index)
		{
			Check.IsTrue(index >= 0 && index < _playerSpots.Length, "TerrainSpots GetPlayerSpot: Index out of range!");
			return _playerSpots[index];
		}
		
		public int GetEnemySpotsNumber => _enemySpots.Length;
		private Vector2[] _enemySpots;
		
		public Vector2 GetEnemySpot(int index)
		{
			Check.IsTrue(index >= 0 && index < _enemySpots.Length, "TerrainSpots GetEnemySpot: Index out of range!");
			return _enemySpots[index];
		}

		public int GetTokenSpotsNumber => _tokenSpots.Length;
		private Vector2[] _tokenSpots;
		
		public Vector2 GetTokenSpot(int index)
		{
			Check.IsTrue(index >= 0 && index < _tokenSpots.Length, "TerrainSpots GetTokenSpot: Index out of range!");
			return _tokenSpots[index];
		}
		
		public int GetStackSpotsNumber => _stackSpots.Length;
		private Vector2[] _stackSpots;
		
		public Vector2 GetStackSpot(int index)
		{
			Check.IsTrue(index >= 0 && index < _stackSpots.Length, "TerrainSpots GetStackSpot: Index out of range!");
			return _stackSpots[index];
		}

		/// <summary>
		/// Players go on the player archipelago, while enemies, tokens and stacks all share the
		/// enemy archipelago's spots, so earlier placements use up width that later ones need.
		/// </summary>
		public void DefineProceduralSpots(TerrainData terrainData, int playersNumber, int enemiesNumber, int tokensNumber, List<GameObject> stacks)
		{
			// Retrieve all available spaces of the player archipelago in a SpotData list:
			List<SpotData> archipelagoPlayersSpots = GetArchipelagoSpots(terrainData.ArchipelagoPlayers, terrainData.LocalPosition);
			
			// Retrieve all available spaces of the enemy archipelago in a SpotData list:
			List<SpotData> archipelagoEnemiesSpots = GetArchipelagoSpots(terrainData.ArchipelagoEnemies, terrainData.LocalPosition);
			
			// We reverse the list so as to assign first the spots from the ground to the top:
			archipelagoPlayersSpots.Reverse();
			
			// We search and store solely the spots big enough for the characters and tokens:
			SpotData[] characterPlayersSpots = GetCharacterSpots(archipelagoPlayersSpots, playersNumber, false);
			// Runs before the token and stack searches, so enemy characters claim their space
			// first.
			SpotData[] characterEnemiesSpots = GetCharacterSpots(archipelagoEnemiesSpots, enemiesNumber, true);
			SpotData[] tokenEnemiesSpots = GetTokenSpots(archipelagoEnemiesSpots, tokensNumber, true);
			
			// We shuffle the list for a more random placement:
			archipelagoEnemiesSpots.Shuffle();
			
			// We search and store the available spots big enough for the stacks:
			List<int> stackEnemiesIndex = new List<int>();
			// A stack that fits nowhere is removed from the caller's list and i steps back, so
			// each remaining stack's element index equals its list position. For stacks [A, B, C]
			// where B fits nowhere, A gets index 0, B is removed, C moves to position 1 and gets
			// index 1, and two stack spots result.
			for (int i = 0; i < stacks.Count; i++)
			{
				Bounds stackBounds = GetStackBounds(stacks[i]);
				
				// Takes the first spot in the shuffled order that has no stack yet and room for
				// the stack's width, so each spot holds at most one stack.
				int index = archipelagoEnemiesSpots.FindIndex(spot => !spot.IsElementOfTypeThere(SpotElementType.Stack) && spot.IsSpaceAvailable(stackBounds.size.x));

				if (index != -1)
				{
					// These indices stay valid because the list is not reordered after this point;
					// ShuffleElements below changes element order within a spot, not the list
					// order.
					stackEnemiesIndex.Add(index);
					// The pivot offset is the bottom centre of the stack bounds; see
					// GetStackPivotOffset.
					archipelagoEnemiesSpots[index].AddElement(new SpotElement(i, SpotElementType.Stack, stackBounds.size, GetStackPivotOffset(stackBounds), 0, stackBounds, 0));
				}
				else
				{
					stacks.RemoveAt(i);
					i--;
				}
			}

			// Runs before any GetSpotPosition call, so positions are read from the shuffled
			// element order within each spot.
			foreach (SpotData spotData in archipelagoEnemiesSpots)
			{
				spotData.ShuffleElements();
			}

			// Because character spots (ex: [4, 6, 2, 9]) are possibly not in a contiguous order after the procedural search, 
			// reorganize the array and store the spot values effectively used by characters:
			_playerSpots = new Vector2[playersNumber];
			// characterPlayersSpots[i] is the spot that received the character with element index
			// i, so GetSpotPosition(i, ...) looks up that same element.
			for (int i = 0; i < _playerSpots.Length; i++)
			{
				_playerSpots[i] = characterPlayersSpots[i].GetSpotPosition(i, SpotElementType.Character);
			}
			
			// Same for the other elements
			_enemySpots = new Vector2[enemiesNumber];
			for (int i = 0; i < _enemySpots.Length; i++)
			{
				_enemySpots[i] = characterEnemiesSpots[i].GetSpotPosition(i, SpotElementType.Character);
			}
			
			_tokenSpots = new Vector2[tokensNumber];
			for (int i = 0; i < _tokenSpots.Length; i++)
			{
				_tokenSpots[i] = tokenEnemiesSpots[i].GetSpotPosition(i, SpotElementType.Token);
			}
			
			// This can be fewer than the stacks originally passed in, since stacks that did not
			// fit were dropped.
			_stackSpots = new Vector2[stackEnemiesIndex.Count];
			for (int i = 0; i < _stackSpots.Length; i++)
			{
				_stackSpots[i] = archipelagoEnemiesSpots[stackEnemiesIndex[i]].GetSpotPosition(i, SpotElementType.Stack);
			}
		}
		
		/// <summary>
		/// Counts come from the handmade data here: each handmade entry names a spot by its index
		/// in GetArchipelagoSpots order and lists the elements to place on it, in order.
		/// </summary>
		public void DefineHandmadeSpots(TerrainData terrainData, SpotDataHandmade[] archipelagoPlayersHandmadeSpots, SpotDataHandmade[] archipelagoEnemiesHandmadeSpots)
		{
			// Retrieve all available spaces of the player archipelago in a SpotData list:
			List<SpotData> archipelagoPlayersSpots = GetArchipelagoSpots(terrainData.ArchipelagoPlayers, terrainData.LocalPosition);
			
			// Retrieve all available spaces of the enemy archipelago in a SpotData list:
			List<SpotData> archipelagoEnemiesSpots = GetArchipelagoSpots(terrainData.ArchipelagoEnemies, terrainData.LocalPosition);

			List<SpotData> playerCharacterSpotsData = new List<SpotData>();
			List<SpotData> enemyCharacterSpotsData = new List<SpotData>();
			// The token, stack and empty lists are shared by both archipelagos, so their element
			// indices continue from the player side into the enemy side; only the character lists
			// are kept per side.
			List<SpotData> tokensSpotsData = new List<SpotData>();
			List<SpotData> stackSpotsData = new List<SpotData>();
			// Empty elements only reserve width on a spot; this list is never turned into
			// positions.
			List<SpotData> emptiesSpotsData = new List<SpotData>();

			GetHandmadeSpots(archipelagoPlayersSpots, archipelagoPlayersHandmadeSpots, playerCharacterSpotsData, tokensSpotsData, stackSpotsData, emptiesSpotsData);
			GetHandmadeSpots(archipelagoEnemiesSpots, archipelagoEnemiesHandmadeSpots, enemyCharacterSpotsData, tokensSpotsData, stackSpotsData, emptiesSpotsData);

			_playerSpots = new Vector2[playerCharacterSpotsData.Count];
			for (int i = 0; i < _playerSpots.Length; i++)
			{
				_playerSpots[i] = playerCharacterSpotsData[i].GetSpotPosition(i, SpotElementType.Character);
			}
			
			_enemySpots = new Vector2[enemyCharacterSpotsData.Count];
			for (int i = 0; i < _enemySpots.Length; i++)
			{
				_enemySpots[i] = enemyCharacterSpotsData[i].GetSpotPosition(i, SpotElementType.Character);
			}
			
			_tokenSpots = new Vector2[tokensSpotsData.Count];
			for (int i = 0; i < _tokenSpots.Length; i++)
			{
				_tokenSpots[i] = tokensSpotsData[i].GetSpotPosition(i, SpotElementType.Token);
			}
			
			_stackSpots = new Vector2[stackSpotsData.Count];
			for (int i = 0; i < _stackSpots.Length; i++)
			{
				_stackSpots[i] = stackSpotsData[i].GetSpotPosition(i, SpotElementType.Stack);
			}
		}

		/// <summary>
		/// Spot order is fixed: non-slope edges island by island and edge by edge, then platforms
		/// in order. Handmade SpotIndex values depend on this order. X positions sum the terrain,
		/// archipelago and island offsets into one frame, and each size is the width paired with
		/// the ceiling height.
		/// </summary>
		private List<SpotData> GetArchipelagoSpots(ArchipelagoData archipelagoData, float terrainLocalPosition)
		{
			List<SpotData> spots = new List<SpotData>();

			// ISLAND EDGE SPOTS:
			for (int i = 0; i < archipelagoData.IslandData.Length; i++)
			{
				IslandData islandData = archipelagoData.IslandData[i];

				for (int j = 0; j < islandData.EdgeData.Length; j++)
				{
					EdgeData edgeData = islandData.EdgeData[j];

					// Slope edges are skipped, so they never receive elements and do not count
					// toward spot indices.
					if (!edgeData.IsSlope)
					{
						spots.Add(new SpotData(new Vector2(
								terrainLocalPosition + archipelagoData.LocalPosition + islandData.IslandToArchipelagoPosition(edgeData.LocalPosition.x),
								edgeData.LocalPosition.y),
							new Vector2(edgeData.RealSize.x, archipelagoData.GetIslandEdgeCeilHeight(i, j))));
					}
				}
			}

			// PLATFORM SPOTS:
			for (int i = 0; i < archipelagoData.PlatformData.Length; i++)
			{
				PlatformData platformData = archipelagoData.PlatformData[i];

				// A platform's y coordinate is its Height.
				spots.Add(new SpotData(new Vector2(
					terrainLocalPosition + archipelagoData.LocalPosition + platformData.LocalPosition,
					platformData.Height),
					new Vector2(platformData.Size.x, archipelagoData.GetPlatformCeilHeight(i))));
			}

			return spots;
		}

		/// <summary>
		/// The first pass prefers a spot with no character yet that has room for CharacterSize.x.
		/// Once any character finds none, isPassSecond stays true, and every later character takes
		/// any spot with room after a fresh shuffle, so characters can share spots. With
		/// shuffleFirstPass false, the first pass follows the list's current order. For 3
		/// characters and 2 roomy spots, the first two take one spot each and the third goes to the
		/// second pass.
		/// </summary>
		private SpotData[] GetCharacterSpots(List<SpotData> archipelagoSpots, int charactersNumber, bool shuffleFirstPass)
		{
			SpotData[] charactersSpotsData = new SpotData[charactersNumber];

			bool isPassSecond = false;
			for (int c = 0; c < charactersNumber; c++)
			{
				SpotData selectedSpot = null;
				
				if (!isPassSecond)
				{
					if (shuffleFirstPass)
					{
						archipelagoSpots.Shuffle();
					}
					// Find returns the first match or null, so list order decides which spot wins.
					selectedSpot = archipelagoSpots.Find(spot => !spot.IsElementOfTypeThere(SpotElementType.Character) && spot.IsSpaceAvailable(TerrainGenerator.CharacterSize.x));
				}

				if (selectedSpot == null)
				{
					isPassSecond = true;
					archipelagoSpots.Shuffle();
					selectedSpot = archipelagoSpots.Find(spot => spot.IsSpaceAvailable(TerrainGenerator.CharacterSize.x));
				}

				if (selectedSpot != null)
				{
					charactersSpotsData[c] = selectedSpot;
					selectedSpot.AddElement(new SpotElement(c, SpotElementType.Character, TerrainGenerator.CharacterSize, Vector2.zero, 0, default, 0));
				}
				else
				{
					Check.Crash("Impossible case! There aren't enough space for all characters!");
				}
			}

			return charactersSpotsData;
		}

		/// <summary>
		/// Same two-pass search as GetCharacterSpots, keyed on tokens and TokenSize.
		/// </summary>
		private SpotData[] GetTokenSpots(List<SpotData> archipelagoSpots, int tokenNumber, bool shuffleFirstPass)
		{
			SpotData[] tokensSpotsData = new SpotData[tokenNumber];

			bool isPassSecond = false;
			for (int t = 0; t < tokenNumber; t++)
			{
				SpotData selectedSpot = null;
				
				if (!isPassSecond)
				{
					if (shuffleFirstPass)
					{
						archipelagoSpots.Shuffle();
					}
					selectedSpot = archipelagoSpots.Find(spot => !spot.IsElementOfTypeThere(SpotElementType.Token) && spot.IsSpaceAvailable(TerrainGenerator.TokenSize.x));
				}

				if (selectedSpot == null)
				{
					isPassSecond = true;
					archipelagoSpots.Shuffle();
					selectedSpot = archipelagoSpots.Find(spot => spot.IsSpaceAvailable(TerrainGenerator.TokenSize.x));
				}

				if (selectedSpot != null)
				{
					tokensSpotsData[t] = selectedSpot;
					// Procedural tokens get a fixed height offset of 1.5, while handmade tokens
					// use each element's own TokenHeight.
					selectedSpot.AddElement(new SpotElement(t, SpotElementType.Token, TerrainGenerator.TokenSize, Vector2.zero, 0, default, 1.5f));
				}
				else
				{
					Check.Crash("Impossible case! There aren't enough space for all tokens!");
				}
			}

			return tokensSpotsData;
		}

		/// <summary>
		/// Each handmade entry's named spot receives its elements one by one. An element's data
		/// index is the target list's count before the add, so it equals the element's position in
		/// the list that later resolves its position.
		/// </summary>
		private void GetHandmadeSpots(List<SpotData> archipelagoSpots, SpotDataHandmade[] archipelagoHandmadeSpots, 
			                          List<SpotData> characterSpotsData, List<SpotData> tokensSpotsData,
			                          List<SpotData> stacksSpotsData, List<SpotData> emptiesSpotsData)
		{
			for (int c = 0; c < archipelagoHandmadeSpots.Length; c++)
			{
				// Spot indices outside the archipelago's spot list are rejected before indexing.
				Check.IsTrue(archipelagoHandmadeSpots[c].SpotIndex >= 0 && archipelagoHandmadeSpots[c].SpotIndex < archipelagoSpots.Count,
							$"The spot {archipelagoHandmadeSpots[c].SpotIndex} doesn't exist!");
				
				SpotData selectedSpot = archipelagoSpots[archipelagoHandmadeSpots[c].SpotIndex];

				foreach (SpotElementHandmade element in archipelagoHandmadeSpots[c].Elements)
				{
					Vector2 elementSize;
					Vector2 pivotOffset;
					int elementDataIndex;
					Bounds elementBounds;
					float heightOffset;

					// Only stacks read real bounds from a prefab, only tokens set a height offset,
					// and empties use EmptySize as their width with zero height.
					switch (element.ElementType)
					{
						case SpotElementType.Character:
							elementSize = TerrainGenerator.CharacterSize;
							pivotOffset = Vector2.zero;
							elementDataIndex = characterSpotsData.Count;
							elementBounds = new Bounds();
							heightOffset = 0;
							break;
						case SpotElementType.Token:
							elementSize = TerrainGenerator.TokenSize;
							pivotOffset = Vector2.zero;
							elementDataIndex = tokensSpotsData.Count;
							elementBounds = new Bounds();
							heightOffset = element.TokenHeight;
							break;
						case SpotElementType.Stack:
							Bounds stackBounds = GetStackBounds(element.StackPrefab);
							elementSize = stackBounds.size;
							pivotOffset = GetStackPivotOffset(stackBounds);
							elementDataIndex = stacksSpotsData.Count;
							elementBounds = stackBounds;
							heightOffset = 0;
							break;
						case SpotElementType.Empty:
							elementSize = new Vector2(element.EmptySize, 0);
							pivotOffset = Vector2.zero;
							elementDataIndex = emptiesSpotsData.Count;
							elementBounds = new Bounds();
							heightOffset = 0;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					
					// Space is checked per element in declaration order, so earlier elements on a
					// spot can leave too little width for later ones.
					if (selectedSpot.IsSpaceAvailable(elementSize.x))
					{
						switch (element.ElementType)
						{
							case SpotElementType.Character:
								characterSpotsData.Add(selectedSpot);
								break;
							case SpotElementType.Token:
								tokensSpotsData.Add(selectedSpot);
								break;
							case SpotElementType.Stack:
								stacksSpotsData.Add(selectedSpot);
								break;
							case SpotElementType.Empty:
								emptiesSpotsData.Add(selectedSpot);
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
						
						selectedSpot.AddElement(new SpotElement(elementDataIndex, element.ElementType, elementSize, pivotOffset, element.Offset, elementBounds, heightOffset));
					}
					else
					{
						Check.Crash($"There aren't enough space for all elements on the spot {archipelagoHandmadeSpots[c].SpotIndex}!");
					}
				}
			}
		}

		/// <summary>
		/// The bounds come from the stack's StackConfig component; both the object and the
		/// component are checked first.
		/// </summary>
		private static Bounds GetStackBounds(GameObject stack)
		{
			Check.IsTrue(stack != null, "A stack is null!");
			StackConfig stackConfig = stack.GetComponent<StackConfig>();
			Check.IsTrue(stackConfig != null, "");
			return stackConfig.StackBounds;
		}

		/// <summary>
		/// Returns the bottom centre of the bounds: a center of (1, 3, 0) with height 4 gives (1,
		/// 1, 0).
		/// </summary>
		private static Vector3 GetStackPivotOffset(Bounds stackBounds)
		{
			return stackBounds.center - Vector3.up * (stackBounds.size.y / 2);
		}
	}
}
