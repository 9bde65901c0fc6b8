using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SelviVio.Player
{
    /// <summary>
    /// Plays the part of the scene files: creates an object with its component and fills each
    /// serialized reference that the scene would set with the object it names (a child object
    /// with that component) or a blank placeholder asset. References set beforehand are kept.
    /// </summary>
    public static class SceneBuilder
    {
        private const int MaxDepth = 4;
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Type[] GameTypes = typeof(SelviVio.App.Apps.ParentApp).Assembly.GetTypes();
        private static readonly Type[] UnityTypes = typeof(Object).Assembly.GetTypes();

        public static T Add<T>(Transform parent, bool active = true, string name = null) where T : Component =>
            (T)Add(typeof(T), parent, active, name);

        public static Component Add(Type type, Transform parent, bool active = true, string name = null)
        {
            var go = new GameObject(name ?? type.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            var component = go.AddComponent(type);
            Fill(component, 0);
            if (!active) go.SetActive(false);
            return component;
        }

        public static T Prefab<T>(string name = null) where T : Component => Host.MakePrefab(Add<T>(null, true, name));

        public static void Fill(Component component, int depth) => Fill(component, component.transform, depth);

        /// <summary>The serialized fields of a component, or of a plain serializable object that it holds.</summary>
        private static void Fill(object target, Transform owner, int depth)
        {
            for (var type = target.GetType(); type != null && type != typeof(object) && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(Flags).Where(IsSerialized))
                    FillField(target, owner, field, depth);
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static void FillField(object target, Transform owner, FieldInfo field, int depth)
        {
            var current = field.GetValue(target);
            if (current is Object existing && existing != null) return;
            if (current != null && !(current is Object)) return;
            var value = Create(field.FieldType, field.Name, owner, depth);
            if (value != null) field.SetValue(target, value);
        }

        private static object Create(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(name, parent).gameObject;
            if (type == typeof(Transform)) return Child(name, parent);
            if (type == typeof(RectTransform)) return Child(name, parent).gameObject.AddComponent<RectTransform>();
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(4, 4);
            if (type == typeof(Material)) return new Material(Shader.Find("Standard"));
            if (type == typeof(Mesh)) return new Mesh();
            if (type == typeof(TextAsset)) return new TextAsset(string.Empty);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && Concrete(type) is Type so)
                return ScriptableObject.CreateInstance(so);
            if (IsPlainSerializable(type) && depth < MaxDepth)
            {
                // Unity never leaves such a field null: it holds the object with its own fields set.
                var plain = Activator.CreateInstance(type, true);
                Fill(plain, parent, depth + 1);
                return plain;
            }
            if (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) || depth >= MaxDepth)
                return null;
            if (!(Concrete(type) is Type concrete)) return null;

            var isPrefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var go = new GameObject(name.TrimStart('_'));
            if (!isPrefab) go.transform.SetParent(parent, false);
            var component = go.AddComponent(concrete);
            // A toggle comes with its label and a scroll view with its viewport and content, as Unity's own do.
            if (component is Toggle) Child("Label", go.transform).gameObject.AddComponent<TextMeshProUGUI>();
            // A renderer comes with a blank material, as the scene's renderers hold theirs.
            if (component is Renderer renderer) renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            if (component is ScrollRect scroll)
            {
                scroll.viewport = Child("Viewport", go.transform).gameObject.AddComponent<RectTransform>();
                scroll.content = Child("Content", scroll.viewport).gameObject.AddComponent<RectTransform>();
            }
            Fill(component, depth + 1);
            // A loading helper's photo sits in the photo object, which it shows once a photo is loaded and hides while there is none.
            if (component is LoadingHelperUi && typeof(LoadingHelperUi).GetField("_rawImageFitterPhoto", Flags).GetValue(component) is Component photo)
                photo.transform.SetParent(((GameObject)typeof(LoadingHelperUi).GetField("_gameObjectPhoto", Flags).GetValue(component)).transform, false);
            if (isPrefab) Host.MakePrefab(go);
            else if (StartsHidden(concrete)) go.SetActive(false);
            return component;
        }

        private static bool IsPlainSerializable(Type type) =>
            type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) &&
            GameTypes.Contains(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>Popups, top and middle subviews and a screen's own panels wait hidden until the game shows them.</summary>
        private static bool StartsHidden(Type type) =>
            type.BaseType == typeof(SelviVio.App.Screens.Common.BaseSubview) ||
            typeof(SelviVio.App.Screens.Common.BasePopupSubview).IsAssignableFrom(type) ||
            typeof(SelviVio.App.Screens.Common.BaseTopSubview).IsAssignableFrom(type) ||
            typeof(SelviVio.App.Screens.Common.BaseMiddleSubview).IsAssignableFrom(type);

        private static Transform Child(string name, Transform parent)
        {
            var child = new GameObject(name.TrimStart('_')).transform;
            child.SetParent(parent, false);
            return child;
        }

        /// <summary>The type itself, or for an abstract one its first concrete subclass by name.</summary>
        private static Type Concrete(Type type)
        {
            if (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters) return type;
            return GameTypes.Concat(UnityTypes)
                .Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .OrderBy(t => t.Name, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }
}
