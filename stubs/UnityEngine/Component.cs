// Stand-in for Unity's Component, Behaviour and MonoBehaviour: a component belongs to one
// GameObject; a Behaviour's enabled flag sends OnEnable/OnDisable; a MonoBehaviour gets its
// messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy),
// found by reflection as Unity does, and runs coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject owner) => _gameObject = owner;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null) _gameObject.name = value;
                else base.name = value;
            }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInChildren(includeInactive, results);

        public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInParent(includeInactive, results);

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            // Destroying a Transform here destroys its whole GameObject; Unity refuses it and logs
            // an error telling the caller to destroy the GameObject instead.
            if (this is Transform)
            {
                _gameObject.DestroyNow();
                return;
            }
            DestroyComponent(_gameObject.activeInHierarchy);
            _gameObject.RemoveComponent(this);
        }

        internal virtual void DestroyComponent(bool wasActive)
        {
            if (this is MonoBehaviour behaviour) Lifecycle.Destroying(behaviour, wasActive);
            IsDestroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour behaviour && gameObject != null && gameObject.activeInHierarchy && !Lifecycle.IsSuspended)
                {
                    if (value) Lifecycle.Activate(behaviour);
                    else Lifecycle.Deactivate(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
    }
}
