/*
 * Keeps the current name list for each attribute type in a static dictionary, which containers
 * fill on enable and clear on disable. It also answers count and name-by-index lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.EnumLib.Model.EnumAttributes;
using PrinoNo.EnumLib.Model.Utils;

namespace PrinoNo.EnumLib.Model {
    public static partial class EnumModel {
        private static readonly Dictionary<Type, List<string>> NamesByType = new Dictionary<Type, List<string>>();

        public static void ApplyNames<T>(BaseEnumContainer<T> container) where T : BaseEnumAttribute, new() {
            // This overwrites any earlier list, so with two enabled containers for one T the last
            // one enabled wins, and disabling either one removes the entry.
            NamesByType[typeof(T)] = EnumNamesUtil.GetEnumNames<T>(container._items);
        }

        public static void ResetNames<T>() where T : BaseEnumAttribute {
            NamesByType.Remove(typeof(T));
        }

        public static int GetEnumCount<T>() where T : BaseEnumAttribute, new() {
            return GetEnumNames<T>().Count;
        }

        public static string GetEnumName<T>(int index) where T : BaseEnumAttribute, new() {
            List<string> names = GetEnumNames<T>();
            // Out-of-range indices return an empty string instead of throwing; with the names
            // None, A_0 and A_1, index 3 gives "".
            return index < 0 || index >= names.Count ? string.Empty : names[index];
        }

        private static BaseEnumContainer<T> FindContainer<T>() where T : BaseEnumAttribute, new() {
            return UnityEngine.Object.FindObjectOfType<BaseEnumContainer<T>>();
        }
    }
}
