/*
 * Stores the terrain's materials together with the rim-lighting values that TerrainGround.ApplyRim
 * copies onto objects placed on the terrain. OnValidate keeps the rim intensity non-negative and
 * the rim shift within 0 to 1 when the asset is edited.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
	[CreateAssetMenu(fileName = "TerrainMaterials", menuName = "Data/Terrain/Ground/Materials", order = 0)]
	public class TerrainMaterials : ScriptableObject
	{
		public Material GroundMaterial => _groundMaterial;
		public Material GrassMaterial => _grassMaterial;
		public Material SeaMaterial => _seaMaterial;
		public Material PropsMaterial => _propsMaterial;

		public Color32 ObjectColor => _objectColor;
		public Color32 ObjectRimColor => _objectRimColor;
		public Vector3 ObjectRimDirection => _objectRimDirection;
		public float ObjectRimIntensity => _objectRimIntensity;
		public float ObjectRimShift => _objectRimShift;

		[Header("Terrain")]
		[SerializeField] private Material _groundMaterial;
		[SerializeField] private Material _grassMaterial;
		[SerializeField] private Material _seaMaterial;
		[SerializeField] private Material _propsMaterial;
		
		/// <summary>
		/// Read by TerrainGround.ApplyRim for each rim-shaded material; the Color defaults are
		/// converted to Color32 on assignment.
		/// </summary>
		[Header("Dynamic")]
		[SerializeField] private Color32 _objectColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color32 _objectRimColor = new Color(0, 0, 0, 1);
		[SerializeField] private Vector3 _objectRimDirection = new Vector3(0, -50, -200);
		[SerializeField] private float _objectRimIntensity = 20;
		[SerializeField] private float _objectRimShift = 0.35f;

		/// <summary>
		/// Unity calls this when the asset is loaded or changed in the inspector; out-of-range
		/// values are clamped, so a shift of 1.4 becomes 1 and -0.2 becomes 0.
		/// </summary>
		private void OnValidate()
		{
			if (_objectRimIntensity < 0)
			{
				_objectRimIntensity = 0;
			}
			
			if (_objectRimShift < 0)
			{
				_objectRimShift = 0;
			}
			
			if (_objectRimShift > 1)
			{
				_objectRimShift = 1;
			}
		}
	}
}
