/*
 * Builds the level's terrain and keeps what other code reads afterwards: the generated terrain
 * data, the placement spots and the camera confiner collider. Both public entry points share
 * CreateTerrain, which seeds Unity's global random generator, calls TerrainGenerator.Generate,
 * then has TerrainSpots place characters, tokens and stacks, either by search or from handmade
 * spot lists, and finally restores the generator. The parameters asset and seed of the last build
 * are kept so they can be reported. ApplyRim separately copies the rim colours from the materials
 * asset onto objects set on the terrain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
	public class TerrainGround : Singleton<TerrainGround>
	{
		/// <summary>
		/// Null until the first CreateTerrain call; each later call replaces it.
		/// </summary>
		public TerrainData TerrainData => _terrainData;
		private TerrainData _terrainData;

		/// <summary>
		/// Created once and reused; each CreateTerrain call redefines all of its spot arrays.
		/// </summary>
		public TerrainSpots TerrainSpots => _terrainSpots;
		private TerrainSpots _terrainSpots;

		public PolygonCollider2D CameraConfiner => _cameraConfiner;
		private PolygonCollider2D _cameraConfiner;

		/// <summary>
		/// Used for procedural builds only; handmade parameters bring their own dimensions.
		/// </summary>
		[SerializeField] private TerrainDimensions _dimensions;
		[SerializeField] private TerrainMaterials _materials;
		[SerializeField] private TerrainVisualParameters _visualParameters;

		private TerrainParameters _lastParameters;
		private int _lastSeedValue;

		public TerrainGround() : base(false)
		{
		}

		/// <summary>
		/// The stacks list can lose entries, because DefineProceduralSpots removes every stack it
		/// cannot fit; afterwards the list and the stack spots line up by index.
		/// </summary>
		public void CreateTerrainProcedural(TerrainProceduralParameters proceduralParameters, int playersNumber, int enemiesNumber, int tokensNumber, List<GameObject> stacks)
		{
			CreateTerrain(proceduralParameters, playersNumber, enemiesNumber, tokensNumber, stacks);
		}
		
		public void CreateTerrainHandmade(TerrainHandmadeParameters handmadeParameters)
		{
			CreateTerrain(handmadeParameters);
		}

		/// <summary>
		/// The -1 counts and null stacks reach only the handmade path, which reads its placement
		/// from the parameters asset instead.
		/// </summary>
		private void CreateTerrain(TerrainParameters parameters, int playersNumber = -1, int enemiesNumber = -1, int tokensNumber = -1, List<GameObject> stacks = null)
		{
			// Without a fixed seed, one is drawn from the current generator so it can still be
			// recorded and replayed; the upper bound of the int overload is exclusive.
			int seedValue = parameters.UseSeed ? parameters.SeedValue : UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			// The global state is saved so generation runs on its own reproducible sequence, and
			// the rest of the game resumes from where it was once the state is restored below.
			UnityEngine.Random.State rngState = UnityEngine.Random.state;
			UnityEngine.Random.InitState(seedValue);
			
			TerrainDimensions terrainDimensions = _dimensions;
			TerrainHandmadeParameters handmadeParameters;
			if ((handmadeParameters = parameters as TerrainHandmadeParameters) != null)
			{
				terrainDimensions = handmadeParameters.Dimensions;
			}
			
			_terrainData = TerrainGenerator.Generate(parameters, terrainDimensions, _materials, _visualParameters, transform, playersNumber, enemiesNumber, tokensNumber);

			if (_terrainSpots == null)
			{
				_terrainSpots = new TerrainSpots();
			}

			// Any parameters type that is neither procedural nor handmade leaves the spots from
			// the previous build in place.
			if (parameters is TerrainProceduralParameters)
			{
				_terrainSpots.DefineProceduralSpots(_terrainData, playersNumber, enemiesNumber, tokensNumber, stacks);
			}
			else if ((handmadeParameters = parameters as TerrainHandmadeParameters) != null)
			{
				_terrainSpots.DefineHandmadeSpots(_terrainData, handmadeParameters.ArchipelagoPlayersSpots, handmadeParameters.ArchipelagoEnemiesSpots);
			}

			// Requires a child named exactly "CameraConfiner" with a PolygonCollider2D; if Find
			// returns null, the GetComponent call throws.
			if (_cameraConfiner == null)
			{
				_cameraConfiner = transform.Find("CameraConfiner").GetComponent<PolygonCollider2D>();
			}

			// Restored only after spot placement, so that step also runs under the seeded state.
			UnityEngine.Random.state = rngState;

			_lastParameters = parameters;
			_lastSeedValue = seedValue;
			
			GC.Collect();
		}
		
		/// <summary>
		/// Applies the rim shader settings to objects placed onto the terrain.
		/// </summary>
		public void ApplyRim(Renderer r)
		{
			// Renderer.material gives this renderer its own material instance, so the changes
			// below affect only r and not other renderers that share the asset.
			Material mat = r.material;

			// Only these two shader names are handled; a material with any other shader is left
			// untouched.
			if (mat.shader.name.Equals("TTH/Texture/RimOpaque") || mat.shader.name.Equals("TTH/VertexColor/RimOpaque"))
			{
				mat.SetColor("_Color", _materials.ObjectColor);
				mat.SetColor("_RimColor", _materials.ObjectRimColor);
				mat.SetVector("_RimDirection", _materials.ObjectRimDirection);
				mat.SetFloat("_Intensity", _materials.ObjectRimIntensity);
				mat.SetFloat("_Shift", _materials.ObjectRimShift);
			}
		}

		/// <summary>
		/// Valid only after a CreateTerrain call has set _lastParameters; an asset named "Level"
		/// built with seed 42 gives "Level" on one line and "(s: 42)" on the next.
		/// </summary>
		public string GetLastParametersString()
		{
			return $"{_lastParameters.name}\n(s: {_lastSeedValue})";
		}
		
		public string GetLastParametersName()
		{
			return _lastParameters.name;
		}
		
		public int GetLastParametersSeed()
		{
			return _lastSeedValue;
		}
	}
}
