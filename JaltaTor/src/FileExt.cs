/*
 * Save hands the object to Write, which picks a JSON form from each value's runtime type and
 * recurses through fields, collection items and dictionary pairs. Load parses the file and hands
 * the root to Read, which rebuilds each value from the type the field or collection declares, so
 * the two must keep the same forms. GetFields gives both sides the same set of fields, and
 * GetItemType names the element type of arrays and generic collections. A type name is written
 * only where the runtime type differs from the declared one, so Read can build the subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

/// <summary>
/// Saves an object to a file and loads it back, keeping every instance field, public or private,
/// of the object and of the objects it holds (as a binary formatter would): numbers, bools,
/// strings, enums (by name), DateTime, arrays, lists, queues, dictionaries and nested objects.
/// The file is JSON text. Loading makes the objects without running their constructors, so a
/// field the file lacks keeps its type's default (null, 0, false).
/// </summary>
public static class FileExt
{
    /// <summary>
    /// DeclaredOnly, because GetFields asks each level of the hierarchy in turn; that finds
    /// inherited private fields and never lists an inherited field twice.
    /// </summary>
    private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Written when an object's type is a subclass of the field's declared type.
    /// </summary>
    private const string TypeKey = "$type";

    public static T Load<T>(string directory, string fileName)
    {
        using (JsonDocument document = JsonDocument.Parse(File.ReadAllBytes(Path.Combine(directory, fileName))))
        {
            return (T)Read(document.RootElement, typeof(T));
        }
    }

    public static void Save(string directory, string fileName, object data)
    {
        Directory.CreateDirectory(directory);
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                // The root's declared type is its own runtime type, so the root object never gets
                // a type key.
                Write(writer, data, data.GetType());
            }
            // The bytes are taken after the writer's using block, whose disposal flushes the
            // writer into the stream.
            File.WriteAllBytes(Path.Combine(directory, fileName), stream.ToArray());
        }
    }

    private static IEnumerable<FieldInfo> GetFields(Type type)
    {
        // The walk stops at object and ValueType, which hold no fields to save; for class B : A,
        // the fields of B come before those of A.
        for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(InstanceFields))
            {
                // Fields marked NonSerialized are skipped both on save and on load.
                if (!field.IsNotSerialized)
                {
                    yield return field;
                }
            }
        }
    }

    private static void Write(Utf8JsonWriter writer, object value, Type declaredType)
    {
        switch (value)
        {
            // The case order matters: a string is IEnumerable and a dictionary is IEnumerable, so
            // both must match before the plain IEnumerable case.
            case null: writer.WriteNullValue(); return;
            case string s: writer.WriteStringValue(s); return;
            case bool b: writer.WriteBooleanValue(b); return;
            case Enum e: writer.WriteStringValue(e.ToString()); return;
            // The round-trip "o" format; Read parses it with RoundtripKind, so the Kind is kept.
            case DateTime date: writer.WriteStringValue(date.ToString("o", CultureInfo.InvariantCulture)); return;
            case float f: writer.WriteNumberValue(f); return;
            case double d: writer.WriteNumberValue(d); return;
            case decimal m: writer.WriteNumberValue(m); return;
            // A ulong gets its own case because Convert.ToInt64 below would overflow above
            // long.MaxValue.
            case ulong u: writer.WriteNumberValue(u); return;
            case IDictionary dictionary:
                // Each entry is a [key, value] pair, so keys keep their own type.
                writer.WriteStartArray();
                Type[] types = dictionary.GetType().GetGenericArguments();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WriteStartArray();
                    Write(writer, entry.Key, types[0]);
                    Write(writer, entry.Value, types[1]);
                    writer.WriteEndArray();
                }
                writer.WriteEndArray();
                return;
            case IEnumerable items:
                writer.WriteStartArray();
                Type itemType = GetItemType(value.GetType());
                foreach (object item in items)
                {
                    Write(writer, item, itemType);
                }
                writer.WriteEndArray();
                return;
        }

        Type type = value.GetType();
        // The other primitives (int, long, byte, char and the like) go through Int64; Read turns
        // them back with Convert.ChangeType.
        if (type.IsPrimitive)
        {
            writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            return;
        }

        writer.WriteStartObject();
        if (type != declaredType)
        {
            writer.WriteString(TypeKey, type.FullName);
        }
        foreach (FieldInfo field in GetFields(type))
        {
            writer.WritePropertyName(field.Name);
            Write(writer, field.GetValue(value), field.FieldType);
        }
        writer.WriteEndObject();
    }

    private static object Read(JsonElement element, Type type)
    {
        if (element.ValueKind == JsonValueKind.Null)
        {
            // A JSON null read into a value type gives its default, for example 0 for an int
            // field.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        if (type == typeof(string))
        {
            return element.GetString();
        }
        if (type == typeof(bool))
        {
            return element.GetBoolean();
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, element.GetString());
        }
        if (type == typeof(DateTime))
        {
            return DateTime.Parse(element.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        if (type == typeof(float) || type == typeof(double))
        {
            return Convert.ChangeType(element.GetDouble(), type, CultureInfo.InvariantCulture);
        }
        if (type.IsPrimitive || type == typeof(decimal))
        {
            // Integers are read as decimal, not double, so a long such as 9007199254740993 comes
            // back exact; a number too large for the target type, such as 300 for a byte, throws.
            return Convert.ChangeType(element.GetDecimal(), type, CultureInfo.InvariantCulture);
        }
        if (typeof(IDictionary).IsAssignableFrom(type))
        {
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
            Type[] types = type.GetGenericArguments();
            foreach (JsonElement pair in element.EnumerateArray())
            {
                dictionary.Add(Read(pair[0], types[0]), Read(pair[1], types[1]));
            }
            return dictionary;
        }
        if (element.ValueKind == JsonValueKind.Array)
        {
            Type itemType = GetItemType(type);
            // Items go into a List of the item type first, then are copied to an array or passed
            // to the collection's constructor.
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (JsonElement item in element.EnumerateArray())
            {
                list.Add(Read(item, itemType));
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(itemType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            // Lists are taken as they are; other collections (e.g. Queue) are built from the items.
            return type.IsInstanceOfType(list) ? list : Activator.CreateInstance(type, list);
        }

        if (element.TryGetProperty(TypeKey, out JsonElement typeName))
        {
            // The name is looked up in the declared type's assembly first; Type.GetType then
            // throws if it still cannot be found.
            type = type.Assembly.GetType(typeName.GetString()) ?? Type.GetType(typeName.GetString(), true);
        }
        object result = RuntimeHelpers.GetUninitializedObject(type);
        foreach (FieldInfo field in GetFields(type))
        {
            // A field missing from the file keeps its default, and a JSON property with no
            // matching field is ignored.
            if (element.TryGetProperty(field.Name, out JsonElement fieldElement))
            {
                field.SetValue(result, Read(fieldElement, field.FieldType));
            }
        }
        return result;
    }

    private static Type GetItemType(Type collectionType)
    {
        // For a generic collection the first type argument is the item type, for example int for
        // Queue<int>.
        return collectionType.IsArray ? collectionType.GetElementType() : collectionType.GetGenericArguments()[0];
    }
}
