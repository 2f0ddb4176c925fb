/*
 * Holds the visual tuning that TerrainGround passes to TerrainGenerator.Generate: ground, grass
 * and sea UV scales, grass offset and size, corner sizes and iteration counts for islands and
 * platforms, the platform UV range and prop data. OnValidate clamps edited values as soon as they
 * change in the editor.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor.Terrain.Ground
{
	[CreateAssetMenu(fileName = "TerrainVisualParameters", menuName = "Data/Terrain/Ground/VisualParameters", order = 0)]
	public class TerrainVisualParameters : ScriptableObject
	{
		public float GroundUvScale => _groundUvScale;
		public float GrassUvScale => _grassUvScale;
		public Vector2 GrassOffset => _grassOffset;
		public float GrassSize => _grassSize;
		public float IslandCornerSize => _islandCornerSize;
		public int IslandCornerIteration => _islandCornerIteration;
		public RangeFloat PlatformUvVerticalPosition => _platformUvVerticalPosition;
		public float PlatformTopCornerSize => _platformTopCornerSize;
		public int PlatformTopCornerIteration => _platformTopCornerIteration;
		public float PlatformBottomCornerSize => _platformBottomCornerSize;
		public int PlatformBottomCornerIteration => _platformBottomCornerIteration;
		public float SeaUvScale => _seaUvScale;
		public PropsData[] PropsData => _propsData;

		[Header("Ground")]
		[SerializeField] private float _groundUvScale;
		[Header("Grass")]
		[SerializeField] private float _grassUvScale;
		[SerializeField] private Vector2 _grassOffset = Vector2.zero;
		[SerializeField] private float _grassSize;
		[Header("Island")]
		[FormerlySerializedAs("_groundCornerSize")]
		[SerializeField] private float _islandCornerSize;
		[FormerlySerializedAs("_groundCornerIteration")]
		[SerializeField] private int _islandCornerIteration;
		[Header("Platform")]
		[SerializeField] private RangeFloat _platformUvVerticalPosition = new RangeFloat(0, 0);
		[SerializeField] private float _platformTopCornerSize;
		[SerializeField] private int _platformTopCornerIteration;
		[SerializeField] private float _platformBottomCornerSize;
		[SerializeField] private int _platformBottomCornerIteration;
		[Header("Sea")]
		[SerializeField] private float _seaUvScale = 0.1f;
		[Header("Props")]
		[SerializeField] private PropsData[] _propsData;

		/// <summary>
		/// Sizes, scales, iteration counts and grass offsets below 0 are raised to 0; the platform
		/// UV range and the props data are not checked.
		/// </summary>
		private void OnValidate()
		{
			if (_groundUvScale < 0)
			{
				_groundUvScale = 0;
			}

			if (_islandCornerSize < 0)
			{
				_islandCornerSize = 0;
			}

			if (_islandCornerIteration < 0)
			{
				_islandCornerIteration = 0;
			}

			if (_platformTopCornerSize < 0)
			{
				_platformTopCornerSize = 0;
			}

			if (_platformTopCornerIteration < 0)
			{
				_platformTopCornerIteration = 0;
			}

			if (_platformBottomCornerSize < 0)
			{
				_platformBottomCornerSize = 0;
			}

			if (_platformBottomCornerIteration < 0)
			{
				_platformBottomCornerIteration = 0;
			}
			
			if (_grassUvScale < 0)
			{
				_grassUvScale = 0;
			}
			
			if (_grassOffset.x < 0)
			{
				_grassOffset.x = 0;
			}

			if (_grassOffset.y < 0)
			{
				_grassOffset.y = 0;
			}

			// Grass size has a floor of 0.1 rather than 0, so an entered 0 becomes 0.1.
			if (_grassSize < 0.1f)
			{
				_grassSize = 0.1f;
			}

			if (_seaUvScale < 0)
			{
				_seaUvScale = 0;
			}
		}
	}
}
