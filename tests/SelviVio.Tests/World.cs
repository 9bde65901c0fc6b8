/*
 * Helpers that stand in for scene setup in the tests. The assembly attribute turns off parallel
 * runs, because the tests share the global Unity scene and quality settings. Clear destroys every
 * root object, including inactive ones, and their children go with them. Add creates a component
 * on a new object. Set and Get read and write fields by name through reflection, including private
 * fields declared on base classes.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelviVio.Tests
{
    /// <summary>
    /// Plays the scene's part for the tests: objects with their serialized fields set, and a
    /// fresh world for each test.
    /// </summary>
    public static class World
    {
        public static void Clear()
        {
            // Destroying only the roots removes their children too.
            foreach (var go in Object.FindObjectsOfType<GameObject>(true))
                if (go != null && go.transform.parent == null)
                    Object.DestroyImmediate(go);
        }

        public static T Add<T>(GameObject parent = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            // worldPositionStays is false, so the child keeps a zero local position under its
            // parent.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>Sets a serialized field, as the scene file does.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            FieldInfo info = null;
            // GetField does not return private fields declared on base types, so the loop climbs
            // the hierarchy. If no type has the field, info stays null and SetValue throws.
            for (var type = target.GetType(); info == null && type != null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.SetValue(target, value);
            // It returns the target so that calls can be chained, as the culling module setup
            // does.
            return target;
        }

        public static object Get(this object target, string field)
        {
            FieldInfo info = null;
            for (var type = target.GetType(); info == null && type != null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return info.GetValue(target);
        }
    }
}
