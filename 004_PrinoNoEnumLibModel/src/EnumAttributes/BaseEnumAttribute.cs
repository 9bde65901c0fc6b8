/*
 * Base for property attributes that supply the fixed leading names of a generated enum. One shared
 * instance per attribute type is served through a static cache keyed by the attribute type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace PrinoNo.EnumLib.Model.EnumAttributes {
    public abstract class BaseEnumAttribute : PropertyAttribute {
        private static readonly Dictionary<Type, BaseEnumAttribute> AttributeByType = new Dictionary<Type, BaseEnumAttribute>();

        public static T GetInstance<T>() where T : BaseEnumAttribute, new() {
            return (T)CollectionsUtil.GetOrAdd<Type, BaseEnumAttribute>(typeof(T), AttributeByType, () => new T());
        }

        public virtual bool CanSlidePersistent => false;

        public virtual List<string> Persistent { get; }

        protected BaseEnumAttribute() {
            // Unless a subclass overrides Persistent, "None" becomes index 0 of each generated
            // name list.
            Persistent = new List<string>() { "None" };
        }
    }
}
