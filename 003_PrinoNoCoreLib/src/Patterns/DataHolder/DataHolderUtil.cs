using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace PrinoNo.CoreLib.Patterns.DataHolder
{
    public static class DataHolderUtil
    {
        /// <summary>
        /// The data of every holder under root, in hierarchy order, or in the natural order of the
        /// holders' names when sortByName is set ("Q2" before "Q10").
        /// </summary>
        public static List<T> GetAllFrom<T>(GameObject root, bool includeInactive, bool sortByName = false) where T : new()
        {
            var holders = root.GetComponentsInChildren<DataHolder<T>>(includeInactive);

            if (sortByName)
                holders = holders.OrderBy(h => h.name, Comparer<string>.Create(SortUtil.CompareAlphanumeric)).ToArray();

            return holders.Select(h => h._data).ToList();
        }

        public static IEnumerable<T> GetAllFrom<T>(IReadOnlyCollection<DataHolder<T>> holders) where T : new()
        {
            return holders.Select(h => h._data);
        }

        /// <summary>
        /// The data of every holder in the loaded scenes.
        /// </summary>
        public static IEnumerable<T> GetAll<T>(bool includeInactive) where T : new()
        {
            return Object.FindObjectsOfType<DataHolder<T>>(includeInactive).Select(h => h._data);
        }
    }
}
