// Stand-in for the Unity engine, written for this project: a mesh keeps its arrays; its bounds
// are worked out from its vertices.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds
		{
			get
			{
				if (_vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = _vertices[0], max = _vertices[0];
				foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
