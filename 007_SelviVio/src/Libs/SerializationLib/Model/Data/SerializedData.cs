/*
 * Reflection-driven JSON packing for every SerializedData subclass. Serialize and ToJson walk the
 * public [FirestoreProperty] properties with ToNode. Deserialize and FillFromJson walk them back
 * with Fill and FromNode, so both directions share the same property list and stored names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Firebase.Firestore;

namespace SelviVio.Libs.SerializationLib.Model.Data
{
  /// <summary>
  /// The base of all data that is sent or kept. Serialize packs an object into an object[] of its
  /// type name and its [FirestoreProperty] values (by their stored names), which Photon player
  /// properties and chat messages carry; Deserialize builds the same subclass back.
  /// </summary>
  [FirestoreData]
  public abstract class SerializedData
  {
    /// <summary>
    /// Built once from this assembly only. A concrete subclass declared in another assembly has no
    /// entry, so Deserialize returns null for it.
    /// </summary>
    private static readonly Dictionary<string, Type> TypeByName = typeof(SerializedData).Assembly.GetTypes()
      .Where(t => !t.IsAbstract && typeof(SerializedData).IsAssignableFrom(t))
      .ToDictionary(t => t.FullName);

    public static object[] Serialize(SerializedData data)
    {
      return new object[] { data.GetType().FullName, ToJson(data) };
    }

    /// <summary>
    /// Null for anything that is not a packed object of a known type.
    /// </summary>
    public static SerializedData Deserialize(object packed)
    {
      // For example, new object[] { typeName, "{\"DataId\":3}" } passes, while an array of the
      // wrong length, non-string parts or an unknown type name gives null.
      if (!(packed is object[] { Length: 2 } parts) || !(parts[0] is string typeName) || !(parts[1] is string json) ||
          !TypeByName.TryGetValue(typeName, out var type))
        return null;

      var data = (SerializedData)Activator.CreateInstance(type);
      // Properties absent from the JSON keep their initializer values, such as RotationW 1 in
      // PoseSerializedData.
      FillFromJson(data, json);
      return data;
    }

    protected static string ToJson(object data)
    {
      // A null object is written as the text null, which FillFromJson later skips because it does
      // not parse to an object.
      return ToNode(data)?.ToJsonString() ?? "null";
    }

    protected static void FillFromJson(object data, string json)
    {
      // JSON that is not an object leaves the target unchanged.
      if (JsonNode.Parse(json) is JsonObject node)
        Fill(data, node);
    }

    private static IEnumerable<(PropertyInfo property, string name)> GetProperties(Type type)
    {
      // Only readable and writable public instance properties that carry the attribute are used,
      // so Key in LocalSerializedData is never written. The attribute's Name overrides the
      // property name.
      return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Select(p => (p, p.GetCustomAttribute<FirestorePropertyAttribute>()))
        .Where(pair => pair.Item2 != null && pair.p.CanRead && pair.p.CanWrite)
        .Select(pair => (pair.p, pair.Item2.Name ?? pair.p.Name));
    }

    private static JsonNode ToNode(object value)
    {
      // String must be tested before IEnumerable, and Enum before IConvertible. Otherwise text
      // would become a char array and enums would fall into the integer case.
      switch (value)
      {
        case null:
          return null;
        case string text:
          return JsonValue.Create(text);
        case bool flag:
          return JsonValue.Create(flag);
        case Enum enumValue:
          // Enums are stored as numbers, so SpinMode.Hand is written as 2.
          return JsonValue.Create(Convert.ToInt64(enumValue, CultureInfo.InvariantCulture));
        case float number:
          return JsonValue.Create(number);
        case double number:
          return JsonValue.Create(number);
        case IConvertible number when value.GetType().IsPrimitive:
          // Other primitives such as int, long and char are written as 64-bit integers.
          return JsonValue.Create(number.ToInt64(CultureInfo.InvariantCulture));
        case IEnumerable items:
          return new JsonArray(items.Cast<object>().Select(ToNode).ToArray());
      }

      // Any other object, including nested SerializedData, becomes a JSON object of its attributed
      // properties.
      var result = new JsonObject();
      foreach (var (property, name) in GetProperties(value.GetType()))
        result[name] = ToNode(property.GetValue(value));
      return result;
    }

    private static void Fill(object data, JsonObject node)
    {
      // Only names present in the node are set; the rest keep what the object holds.
      foreach (var (property, name) in GetProperties(data.GetType()))
        if (node.TryGetPropertyValue(name, out var value))
          property.SetValue(data, FromNode(value, property.PropertyType));
    }

    private static object FromNode(JsonNode node, Type type)
    {
      // An explicit JSON null gives the default value for value types and null for reference
      // types.
      if (node == null)
        return type.IsValueType ? Activator.CreateInstance(type) : null;
      if (type == typeof(string))
        return node.GetValue<string>();
      if (type.IsEnum)
        return Enum.ToObject(type, node.GetValue<long>());
      if (type == typeof(bool))
        return node.GetValue<bool>();
      if (type.IsPrimitive)
        return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
      if (type.IsArray)
      {
        var items = node.AsArray();
        var array = Array.CreateInstance(type.GetElementType(), items.Count);
        for (var i = 0; i < items.Count; i++)
          array.SetValue(FromNode(items[i], type.GetElementType()), i);
        return array;
      }
      if (typeof(IList).IsAssignableFrom(type))
      {
        // Lists are created with their parameterless constructor; the element type is taken from
        // the first generic argument.
        var list = (IList)Activator.CreateInstance(type);
        foreach (var item in node.AsArray())
          list.Add(FromNode(item, type.GetGenericArguments()[0]));
        return list;
      }

      // Other types need a parameterless constructor and are filled recursively from the nested
      // object.
      var result = Activator.CreateInstance(type);
      Fill(result, node.AsObject());
      return result;
    }
  }
}
