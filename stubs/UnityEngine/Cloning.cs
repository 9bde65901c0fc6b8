// Stand-in for Unity's Instantiate of a hierarchy: each object and component is created again
// and its serialized fields (public or [SerializeField], not [NonSerialized]) are copied as
// Unity's serializer does: references to objects inside the copied hierarchy point at their
// copies, lists, arrays and [Serializable] classes are copied deep, other references stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloning
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> FieldsCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly ConditionalWeakTable<Component, Component> LastCounterpart = new ConditionalWeakTable<Component, Component>();

        internal static Component Counterpart(Component original) =>
            LastCounterpart.TryGetValue(original, out var clone) ? clone : null;

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldSpace, Pose? pose)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Lifecycle.Build(() =>
            {
                root = CreateCopies(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component original)
                        CopyFields(original, pair.Value, map);
                foreach (var pair in map)
                    if (pair.Key is Component original)
                        LastCounterpart.AddOrUpdate(original, (Component)pair.Value);

                var t = root.transform;
                t.localPosition = source.transform.localPosition;
                t.localRotation = source.transform.localRotation;
                t.localScale = source.transform.localScale;
                if (parent != null) t.SetParent(parent, worldSpace && pose == null);
                if (pose != null) t.SetPositionAndRotation(pose.Value.position, pose.Value.rotation);
                else if (parent != null && worldSpace)
                    t.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            });
            return root;
        }

        private static GameObject CreateCopies(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;

            foreach (var component in source.Components)
            {
                if (component.IsDestroyed) continue;
                var counterpart = component is Transform && !(component is RectTransform)
                    ? copy.transform
                    : component is RectTransform
                        ? copy.AddComponent<RectTransform>()
                        : (Component)Activator.CreateInstance(component.GetType(), true);
                if (!(component is Transform))
                {
                    counterpart.Attach(copy);
                    copy.Components.Add(counterpart);
                }
                map[component] = counterpart;
            }

            foreach (var child in source.transform.Children.ToList())
            {
                var childCopy = CreateCopies(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
                field.SetValue(target, CopyValue(field.GetValue(source), map));
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (FieldsCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                fields.AddRange(t.GetFields(Flags).Where(IsSerialized));
            return FieldsCache[type] = fields.ToArray();
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) &&
            IsSerializable(f.FieldType);

        private static bool IsSerializable(Type type)
        {
            // Arrays of arrays pass this check and are copied here; Unity's serializer skips
            // jagged arrays and lists of lists.
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
                   (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)) ||
                   (type.IsValueType && type.Namespace == "UnityEngine");
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null [Serializable] class value stays null in the copy; Unity's serializer
                // does not keep null for such classes and gives the clone a new instance.
                case null:
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out var mapped) ? mapped : unityObject;
                case string _:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var target = type.IsValueType ? value : Activator.CreateInstance(type, true);
            if (type.IsValueType)
            {
                var boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, map);
                return boxed;
            }
            // Nesting has no depth limit here; Unity's serializer stops at ten levels of
            // [Serializable] classes.
            CopyFields(value, target, map);
            return target;
        }
    }
}
