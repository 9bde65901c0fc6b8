// Stand-in for Unity's GameObject: the component list, activation (Awake and OnEnable when an
// object becomes active in the hierarchy, OnDisable when it stops), AddComponent with
// RequireComponent, and the GetComponent* family, where T may be an interface.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live object of the loaded scenes, children included, in creation order.</summary>
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        internal bool IsAssetRoot;
        internal Scene OwnScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Array.Empty<Type>())
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            OwnScene = SceneManager.GetActiveScene();
            var t = new Transform();
            t.Attach(this);
            Components.Add(t);
            SceneObjects.Add(this);
            if (Lifecycle.IsSuspended) Lifecycle.Created.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public GameObject gameObject => this;

        public Transform transform => (Transform)Components[0];

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is kept as the tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public Scene scene => transform.root.gameObject.OwnScene;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || !_activeSelf) return false;
                var parent = transform.parent;
                return parent == null ? !IsAssetRoot : parent.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            Lifecycle.HierarchyActivityChanged(this, was);
        }

        internal void SetScene(Scene value)
        {
            OwnScene = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && GetComponent(required) == null && !required.IsAbstract)
                        AddComponent(required);

            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                return ReplaceTransform();
            if (typeof(Transform).IsAssignableFrom(componentType))
                return transform;

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            Components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy && !Lifecycle.IsSuspended)
                Lifecycle.Activate(behaviour);
            return component;
        }

        private RectTransform ReplaceTransform()
        {
            var old = transform;
            var rect = new RectTransform();
            rect.Attach(this);
            rect.CopyFrom(old);
            Components[0] = rect;
            old.IsDestroyed = true;
            return rect;
        }

        internal void RemoveComponent(Component component) => Components.Remove(component);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.IsDestroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Components.Where(c => !c.IsDestroyed).OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        /// <summary>This object and its children depth first; inactive ones only when asked for.</summary>
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children.ToList())
            foreach (var go in child.gameObject.Descendants(includeInactive))
                yield return go;
        }

        private IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    yield return t.gameObject;
        }

        /// <summary>
        /// Matches the whole name only: a name containing '/' is not walked as a hierarchy path
        /// here, unlike Unity's Find, which follows such a path.
        /// </summary>
        public static GameObject Find(string name) =>
            SceneObjects.FirstOrDefault(g => !g.IsDestroyed && g.activeInHierarchy && g.name == name);

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            var wasActive = activeInHierarchy;
            foreach (var go in Descendants(true).Reverse().ToList())
                go.DestroySelf(wasActive && go.activeInHierarchy);
            transform.DetachFromParent();
        }

        private void DestroySelf(bool wasActive)
        {
            foreach (var component in Components.ToList())
                component.DestroyComponent(wasActive);
            IsDestroyed = true;
            SceneObjects.Remove(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
            : this(requiredComponent, requiredComponent2) => m_Type2 = requiredComponent3;
    }
}
