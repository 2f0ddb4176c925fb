// Stand-in for the Unity engine, written for this project: renderers keep the state the game sets
// and reads back; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		[System.NonSerialized] bool _instanced;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		// Reading material gives this renderer its own copy, as Unity does (a copy of the renderer
		// shares it until then); a renderer with no material (the art is missing here) gets a
		// blank one.
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material((Shader)null);
				else if (!_instanced) _material = new Material(_material);
				_instanced = true;
				return _material;
			}
			set { _material = value; _instanced = true; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), 0f));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.mesh == null) return base.bounds;
				Bounds b = f.mesh.bounds;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public int positionCount { get => _positions.Length; set => System.Array.Resize(ref _positions, value); }
		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < _positions.Length; i++) _positions[i] = positions[i];
		}
	}

	public class TrailRenderer : Renderer
	{
	}
}
