// Part of the Cloud Firestore stand-in: turns C# values into the plain values a document stores
// (null, bool, long, double, string, DateTimeOffset, byte[], List<object>, Dictionary<string,
// object>) and back. [FirestoreData] objects map their [FirestoreProperty] properties (inherited
// and non-public ones too) by the attribute's Name or the property name; enums are stored as long.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Firebase.Firestore
{
    internal static class FirestoreMapper
    {
        private static readonly ConcurrentDictionary<Type, List<(string Name, PropertyInfo Property)>> PropertiesByType =
            new ConcurrentDictionary<Type, List<(string, PropertyInfo)>>();

        /// <summary>The fields of a document to set; FieldValue sentinels are left in place.</summary>
        public static Dictionary<string, object> ToDocument(object data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (ToStored(data) is Dictionary<string, object> map) return map;
            throw new ArgumentException($"A document must be a map or a [FirestoreData] object, not {data.GetType().Name}.");
        }

        public static object ToStored(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case FieldValue:
                case string:
                case bool:
                case long:
                case double:
                    return value;
                case Enum:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case int or short or sbyte or byte or ushort or uint:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ulong u:
                    return checked((long)u);
                case float f:
                    return (double)f;
                case decimal m:
                    return (double)m;
                case Timestamp t:
                    return t.ToDateTimeOffset();
                case DateTimeOffset o:
                    return Timestamp.FromDateTimeOffset(o).ToDateTimeOffset();
                case DateTime d:
                    var utc = d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : DateTime.SpecifyKind(d, DateTimeKind.Utc);
                    return Timestamp.FromDateTime(utc).ToDateTimeOffset();
                case byte[] bytes:
                    return bytes.ToArray();
                case IDictionary dictionary:
                    var map = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        if (entry.Key is not string key) throw new ArgumentException("Map keys must be strings.");
                        map[key] = ToStored(entry.Value);
                    }
                    return map;
                case IEnumerable items:
                    return items.Cast<object>().Select(ToStored).ToList();
            }

            var type = value.GetType();
            if (!IsMappedType(type))
                throw new ArgumentException($"Unable to create converter for type {type.FullName}: it is not marked [FirestoreData].");
            var fields = new Dictionary<string, object>();
            foreach (var (name, property) in MappedProperties(type))
            {
                if (property.GetMethod != null) fields[name] = ToStored(property.GetValue(value));
            }
            return fields;
        }

        /// <summary>Replaces server-timestamp sentinels (at any depth) by the given time.</summary>
        public static object ResolveSentinels(object stored, DateTimeOffset now)
        {
            switch (stored)
            {
                // Every FieldValue, whichever it is, becomes the write time in this stub. In
                // Firestore only FieldValue.ServerTimestamp does; other sentinels such as Delete
                // or Increment remove or change the field instead.
                case FieldValue:
                    return now;
                case Dictionary<string, object> map:
                    foreach (var key in map.Keys.ToList()) map[key] = ResolveSentinels(map[key], now);
                    return map;
                case List<object> list:
                    for (var i = 0; i < list.Count; i++) list[i] = ResolveSentinels(list[i], now);
                    return list;
                default:
                    return stored;
            }
        }

        /// <summary>Finds a field, following nested maps along the path.</summary>
        public static bool TryGetField(Dictionary<string, object> fields, FieldPath path, out object value)
        {
            value = null;
            object current = fields;
            foreach (var segment in path.Segments)
            {
                if (current is not Dictionary<string, object> map || !map.TryGetValue(segment, out current)) return false;
            }
            value = current;
            return true;
        }

        /// <summary>A deep copy of a stored value, still in stored form.</summary>
        public static object Copy(object stored)
        {
            switch (stored)
            {
                case Dictionary<string, object> map:
                    return map.ToDictionary(p => p.Key, p => Copy(p.Value));
                case List<object> list:
                    return list.Select(Copy).ToList();
                case byte[] bytes:
                    return bytes.ToArray();
                default:
                    return stored;
            }
        }

        /// <summary>Firestore equality: numbers compare by value whatever their type.</summary>
        public static bool ValueEquals(object a, object b)
        {
            switch (a)
            {
                case null:
                    return b == null;
                case long la when b is long lb:
                    return la == lb;
                case long or double when b is long or double:
                    return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
                case string sa:
                    return b is string sb && string.Equals(sa, sb, StringComparison.Ordinal);
                case bool ba:
                    return b is bool bb && ba == bb;
                case DateTimeOffset ta:
                    return b is DateTimeOffset tb && ta == tb;
                case byte[] xa:
                    return b is byte[] xb && xa.SequenceEqual(xb);
                case List<object> la2:
                    return b is List<object> lb2 && la2.Count == lb2.Count && la2.Zip(lb2, ValueEquals).All(e => e);
                case Dictionary<string, object> ma:
                    return b is Dictionary<string, object> mb && ma.Count == mb.Count
                        && ma.All(p => mb.TryGetValue(p.Key, out var v) && ValueEquals(p.Value, v));
                default:
                    return false;
            }
        }

        /// <summary>Reads a stored value as the given type; where names the field for error messages.</summary>
        public static object FromStored(object stored, Type target, string where)
        {
            if (target == typeof(object)) return ToPlain(stored);

            var underlying = Nullable.GetUnderlyingType(target);
            if (stored == null) return target.IsValueType && underlying == null ? Activator.CreateInstance(target) : null;
            if (underlying != null) target = underlying;

            if (target.IsEnum)
            {
                if (stored is long l) return Enum.ToObject(target, l);
                if (stored is double d) return Enum.ToObject(target, checked((long)d));
                if (stored is string s) return Enum.Parse(target, s);
                throw Mismatch(stored, target, where);
            }

            switch (Type.GetTypeCode(target))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    if (stored is long integer) return Convert.ChangeType(integer, target, CultureInfo.InvariantCulture);
                    if (stored is double real) return Convert.ChangeType(checked((long)Math.Truncate(real)), target, CultureInfo.InvariantCulture);
                    throw Mismatch(stored, target, where);
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    if (stored is long or double) return Convert.ChangeType(stored, target, CultureInfo.InvariantCulture);
                    throw Mismatch(stored, target, where);
                case TypeCode.Boolean:
                case TypeCode.String:
                    if (target.IsInstanceOfType(stored)) return stored;
                    throw Mismatch(stored, target, where);
            }

            if (stored is DateTimeOffset time)
            {
                if (target == typeof(DateTimeOffset)) return time;
                if (target == typeof(DateTime)) return time.UtcDateTime;
                if (target == typeof(Timestamp)) return Timestamp.FromDateTimeOffset(time);
                throw Mismatch(stored, target, where);
            }

            if (target == typeof(byte[]))
            {
                if (stored is byte[] bytes) return bytes.ToArray();
                if (stored is List<object> byteList) return byteList.Select((b, i) => (byte)FromStored(b, typeof(byte), $"{where}[{i}]")).ToArray();
                throw Mismatch(stored, target, where);
            }

            if (stored is List<object> list)
            {
                if (target.IsArray)
                {
                    var elementType = target.GetElementType();
                    var array = Array.CreateInstance(elementType, list.Count);
                    for (var i = 0; i < list.Count; i++) array.SetValue(FromStored(list[i], elementType, $"{where}[{i}]"), i);
                    return array;
                }
                var itemType = ElementType(target);
                if (itemType != null)
                {
                    var listType = typeof(List<>).MakeGenericType(itemType);
                    var collection = (IList)(target.IsAssignableFrom(listType) ? Activator.CreateInstance(listType) : Activator.CreateInstance(target, true));
                    for (var i = 0; i < list.Count; i++) collection.Add(FromStored(list[i], itemType, $"{where}[{i}]"));
                    return collection;
                }
                throw Mismatch(stored, target, where);
            }

            if (stored is Dictionary<string, object> map)
            {
                var valueType = DictionaryValueType(target);
                if (valueType != null)
                {
                    var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
                    var dictionary = (IDictionary)(target.IsAssignableFrom(dictionaryType) ? Activator.CreateInstance(dictionaryType) : Activator.CreateInstance(target, true));
                    foreach (var pair in map) dictionary[pair.Key] = FromStored(pair.Value, valueType, $"{where}.{pair.Key}");
                    return dictionary;
                }
                if (IsMappedType(target)) return ToObject(map, target, where);
                throw new ArgumentException($"Unable to create converter for type {target.FullName}: it is not marked [FirestoreData].");
            }

            if (target.IsInstanceOfType(stored)) return Copy(stored);
            throw Mismatch(stored, target, where);
        }

        /// <summary>A stored value as Firestore hands out untyped values (timestamps as Timestamp).</summary>
        private static object ToPlain(object stored)
        {
            switch (stored)
            {
                case Dictionary<string, object> map:
                    return map.ToDictionary(p => p.Key, p => ToPlain(p.Value));
                case List<object> list:
                    return list.Select(ToPlain).ToList();
                case DateTimeOffset time:
                    return Timestamp.FromDateTimeOffset(time);
                case byte[] bytes:
                    return bytes.ToArray();
                default:
                    return stored;
            }
        }

        private static object ToObject(Dictionary<string, object> map, Type target, string where)
        {
            var result = Activator.CreateInstance(target, true);
            foreach (var (name, property) in MappedProperties(target))
            {
                // Fields missing from the document keep the constructor's value; unknown fields are ignored.
                if (property.SetMethod == null || !map.TryGetValue(name, out var stored)) continue;
                // In this stub, unknown document fields are always ignored and any ConverterType
                // on the type's [FirestoreData] is not used. In Firestore,
                // MissingMemberHandling.Error makes an unknown field throw, and a custom converter
                // takes over the whole mapping.
                property.SetValue(result, FromStored(stored, property.PropertyType, where == null ? name : $"{where}.{name}"));
            }
            return result;
        }

        private static bool IsMappedType(Type type) => type.IsDefined(typeof(FirestoreDataAttribute), true);

        private static List<(string Name, PropertyInfo Property)> MappedProperties(Type type)
        {
            return PropertiesByType.GetOrAdd(type, t =>
            {
                var result = new List<(string, PropertyInfo)>();
                var seen = new HashSet<string>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                // Most derived first, so an override or a hiding property wins over the base's.
                for (var current = t; current != null && current != typeof(object); current = current.BaseType)
                {
                    foreach (var property in current.GetProperties(flags))
                    {
                        var attribute = property.GetCustomAttribute<FirestorePropertyAttribute>();
                        if (attribute == null || property.GetIndexParameters().Length > 0) continue;
                        var name = attribute.Name ?? property.Name;
                        if (seen.Add(property.Name) && seen.Add("\0" + name)) result.Add((name, property));
                    }
                }
                return result;
            });
        }

        private static Type ElementType(Type target)
        {
            if (target == typeof(string)) return null;
            if (target.IsGenericType && target.GetGenericArguments().Length == 1)
            {
                var item = target.GetGenericArguments()[0];
                if (target.IsAssignableFrom(typeof(List<>).MakeGenericType(item))) return item;
            }
            if (!target.IsAbstract && typeof(IList).IsAssignableFrom(target))
            {
                var generic = target.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
                return generic?.GetGenericArguments()[0] ?? typeof(object);
            }
            return null;
        }

        private static Type DictionaryValueType(Type target)
        {
            var candidates = new[] { target }.Concat(target.GetInterfaces());
            foreach (var type in candidates)
            {
                if (!type.IsGenericType) continue;
                var definition = type.GetGenericTypeDefinition();
                if ((definition == typeof(IDictionary<,>) || definition == typeof(IReadOnlyDictionary<,>) || definition == typeof(Dictionary<,>))
                    && type.GetGenericArguments()[0] == typeof(string))
                {
                    var valueType = type.GetGenericArguments()[1];
                    var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
                    if (target.IsAssignableFrom(dictionaryType) || (!target.IsAbstract && typeof(IDictionary).IsAssignableFrom(target))) return valueType;
                }
            }
            return null;
        }

        private static ArgumentException Mismatch(object stored, Type target, string where)
        {
            var field = where == null ? "" : $" for field '{where}'";
            return new ArgumentException($"Unable to convert a stored {stored.GetType().Name} value to {target.Name}{field}.");
        }
    }
}
