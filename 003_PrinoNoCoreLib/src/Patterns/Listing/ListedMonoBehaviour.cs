/*
 * Keeps, for each concrete component type T, a static registry of every live instance and of those
 * currently enabled, fed by Unity's lifecycle callbacks. Awake and OnDestroy add to and remove
 * from the list of all instances, and OnEnable and OnDisable do the same for the enabled list.
 * Each of these steps then raises a matching static event. Static fields belong to each closed
 * generic type, so a type declared as Foo : ListedMonoBehaviour<Foo> gets lists of its own.
 * Subclasses that override these callbacks need to call the base method to keep both lists in
 * step.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.Listing
{
    public abstract class ListedMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static readonly List<T> InternalAllEnabled = new List<T>();
        private static readonly List<T> InternalAll = new List<T>();
        
        public static int NumAll => InternalAll.Count;
        
        public static int NumAllEnabled => InternalAllEnabled.Count;
        
        /// <summary>
        /// This is null when the runtime object is not a T, which is why T should be the deriving
        /// class itself.
        /// </summary>
        private T ThisAsT => this as T;

        /// <summary>
        /// Each event starts with an empty handler, so Invoke never runs on a null delegate.
        /// </summary>
        public static event Action<T> OnAwake = _ => { };
        public static event Action<T> OnEnabled = _ => { };
        public static event Action<T> OnDisabled = _ => { };
        public static event Action<T> OnDestroyed = _ => { };
        
        /// <summary>
        /// Returns a read-only wrapper over the live list rather than a snapshot, so later enables
        /// and disables show through it.
        /// </summary>
        public static ReadOnlyCollection<T> GetAllEnabled()
        {
            return InternalAllEnabled.AsReadOnly();
        }

        /// <summary>
        /// FindAll builds a new list, so this result is a snapshot kept in registration order.
        /// </summary>
        public static ReadOnlyCollection<T> GetAllEnabledWhere(Predicate<T> match)
        {
            return InternalAllEnabled.FindAll(match).AsReadOnly();
        }
        
        public static ReadOnlyCollection<T> GetAll()
        {
            return InternalAll.AsReadOnly();
        }
        
        public static ReadOnlyCollection<T> GetAllWhere(Predicate<T> match)
        {
            return InternalAll.FindAll(match).AsReadOnly();
        }

        public static T Find(Predicate<T> match)
        {
            return InternalAll.Find(match);
        }
        
        public static T FindEnabled(Predicate<T> match)
        {
            return InternalAllEnabled.Find(match);
        }

        public static T GetFirstOrNull()
        {
            return InternalAll.Count > 0 ? InternalAll[0] : null;
        }
        
        public static T GetFirstEnabledOrNull()
        {
            return InternalAllEnabled.Count > 0 ? InternalAllEnabled[0] : null;
        }

        /// <summary>
        /// Yields null once index reaches Count, e.g. index 3 when three instances exist.
        /// </summary>
        public static T Get(int index)
        {
            return InternalAll.Count > index ? InternalAll[index] : null;
        }
        
        public static T GetEnabled(int index)
        {
            return InternalAllEnabled.Count > index ? InternalAllEnabled[index] : null;
        }

        public static void ForEach(Action<T> action)
        {
            InternalAll.ForEach(action);
        }
        
        public static void ForEachEnabled(Action<T> action)
        {
            InternalAllEnabled.ForEach(action);
        }
        
        /// <summary>
        /// The action runs over the filtered copy made by FindAll, not over the registry list
        /// itself.
        /// </summary>
        public static void ForEachWhere(Predicate<T> match, Action<T> action)
        {
            InternalAll.FindAll(match).ForEach(action);
        }

        public static void ForEachEnabledWhere(Predicate<T> match, Action<T> action)
        {
            InternalAllEnabled.FindAll(match).ForEach(action);
        }
        
        public static ReadOnlyCollection<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter)
        {
            return InternalAll.ConvertAll(converter).AsReadOnly();
        }
        
        public static ReadOnlyCollection<TOutput> ConvertAllEnabled<TOutput>(Converter<T, TOutput> converter)
        {
            return InternalAllEnabled.ConvertAll(converter).AsReadOnly();
        }

        /// <summary>
        /// Unity calls Awake before the first OnEnable, so an instance joins the list of all
        /// instances before it joins the enabled list.
        /// </summary>
        protected virtual void Awake()
        {
            InternalAll.Add(ThisAsT);
            OnAwake.Invoke(ThisAsT);
        }

        protected virtual void OnEnable()
        {
            InternalAllEnabled.Add(ThisAsT);
            OnEnabled.Invoke(ThisAsT);
        }

        /// <summary>
        /// For an enabled object, Unity calls OnDisable before OnDestroy, so the instance leaves
        /// the enabled list first.
        /// </summary>
        protected virtual void OnDisable()
        {
            InternalAllEnabled.Remove(ThisAsT);
            OnDisabled.Invoke(ThisAsT);
        }

        protected virtual void OnDestroy()
        {
            InternalAll.Remove(ThisAsT);
            OnDestroyed.Invoke(ThisAsT);
        }
    }
}
