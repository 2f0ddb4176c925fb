// Stand-in for the Unity engine, written for this project: a material keeps its shader and the
// property values the game sets, by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> _values;
		public Shader shader { get; set; }
		public Material(Shader shader)
		{
			this.shader = shader ?? new Shader { name = "" };
			_values = new Dictionary<int, object>();
		}
		public Material(Material source)
		{
			shader = source.shader;
			_values = new Dictionary<int, object>(source._values);
			name = source.name;
		}
		T Get<T>(string name, T fallback) => _values.TryGetValue(Shader.PropertyToID(name), out object v) && v is T t ? t : fallback;
		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public void SetFloat(int id, float value) => _values[id] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
		public Color GetColor(string name) => Get(name, new Color(0f, 0f, 0f, 0f));
		public void SetVector(string name, Vector4 value) => _values[Shader.PropertyToID(name)] = value;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		/// <summary>
		/// These two are plain properties here, kept apart from the values set by name or id; in
		/// Unity they are the offset and scale of the main texture.
		/// </summary>
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
	}
}
