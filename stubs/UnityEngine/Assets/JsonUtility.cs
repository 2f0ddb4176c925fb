// Stand-in for the Unity engine, written for this project: JSON text of an object's serialized fields,
// by Unity's serializer rules: public fields and non-public [SerializeField] ones (not static, const,
// readonly or [NonSerialized]; properties never); nested [Serializable] classes and structs (the
// engine's own structs such as Vector3 and Color by their fields), List<T> and arrays of those, enums as
// their number. References to UnityEngine.Object, object, dictionaries and other types are skipped (left as
// they are when reading), except while an asset bundle loads an asset: then a UnityEngine.Object field,
// or list/array element, written as { "asset": "Name" } is read through the bundle's resolver (see
// AssetBundle.cs). A null string, list or nested class is written as empty/default, as Unity does.
// A nested class read from JSON is made with its parameterless constructor, or with no constructor run
// when it has none (as Unity makes them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10; // Unity's serialization depth limit; it also stops reference cycles

		// Set by AssetBundle.LoadAsset while it fills an asset: (asset name, wanted type) -> the asset.
		[ThreadStatic] internal static Func<string, Type, Object> resolver;

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4 }))
				WriteObject(writer, obj, obj.GetType(), 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = Activator.CreateInstance(type, true);
			return Overwrite(json, obj);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			Overwrite(json, objectToOverwrite);
		}

		static object Overwrite(string json, object obj)
		{
			try
			{
				using var doc = JsonDocument.Parse(json);
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				return ReadObject(doc.RootElement, obj, 0);
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}

		// ---- which fields, which types
		internal static IEnumerable<FieldInfo> Fields(Type type, bool references = false)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			foreach (var t in chain)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (Supported(f.FieldType, 0) || references && IsReference(ElementType(f.FieldType) ?? f.FieldType)) yield return f;
				}
		}

		static bool Supported(Type t, int listDepth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t) || t == typeof(object) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
			var element = ElementType(t);
			if (element != null) return listDepth == 0 && Supported(element, 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
			if (typeof(IEnumerable).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(JsonUtility).Assembly);
		}

		static bool IsReference(Type t) => typeof(Object).IsAssignableFrom(t);

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		// ---- writing
		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			w.WriteStartObject();
			if (depth <= MaxDepth)
				foreach (var f in Fields(type))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
		{
			if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
			else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
			else if (type == typeof(float)) w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (type == typeof(double)) w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
			else if (type == typeof(char)) w.WriteNumberValue((char)value);
			else if (type.IsEnum) w.WriteRawValue(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (ElementType(type) is Type element)
			{
				w.WriteStartArray();
				if (value != null) foreach (var item in (IList)value) WriteValue(w, item, element, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, value ?? Activator.CreateInstance(type, true), type, depth + 1);
		}

		// ---- reading
		static object ReadObject(JsonElement json, object obj, int depth)
		{
			if (depth > MaxDepth) return obj;
			foreach (var f in Fields(obj.GetType(), resolver != null))
				if (json.TryGetProperty(f.Name, out var value))
				{
					object current = f.GetValue(obj);
					if (TryRead(value, f.FieldType, current, depth, out var result)) f.SetValue(obj, result);
				}
			return obj;
		}

		static bool TryRead(JsonElement json, Type type, object current, int depth, out object result)
		{
			result = null;
			switch (json.ValueKind)
			{
				case JsonValueKind.String when type == typeof(string):
					result = json.GetString(); return true;
				case JsonValueKind.True or JsonValueKind.False when type == typeof(bool):
					result = json.GetBoolean(); return true;
				case JsonValueKind.Number when type.IsEnum:
					result = Enum.ToObject(type, json.GetInt64()); return true;
				case JsonValueKind.Number when type.IsPrimitive && type != typeof(bool):
					result = type == typeof(float) || type == typeof(double) ? Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture)
						: Convert.ChangeType(json.TryGetInt64(out var l) ? l : (long)json.GetDouble(), type, CultureInfo.InvariantCulture);
					return true;
				case JsonValueKind.Array when ElementType(type) is Type element:
					var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
					foreach (var item in json.EnumerateArray())
						list.Add(TryRead(item, element, null, depth, out var read) ? read : Default(element));
					if (type.IsArray) { var array = Array.CreateInstance(element, list.Count); list.CopyTo(array, 0); result = array; }
					else result = list;
					return true;
				case JsonValueKind.Object when resolver != null && IsReference(type):
					result = json.TryGetProperty("asset", out var name) && name.ValueKind == JsonValueKind.String ? resolver(name.GetString(), type) : null;
					return true;
				case JsonValueKind.Object when !type.IsPrimitive && type != typeof(string) && ElementType(type) == null:
					result = ReadObject(json, current ?? New(type), depth + 1);
					return true;
			}
			return false;
		}

		static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static object Default(Type t) => t == typeof(string) ? "" : t.IsValueType ? Activator.CreateInstance(t) : null;
	}
}
