/*
 * Helpers for dictionaries and lists that mostly wrap a lookup, insertion or removal with a guard
 * for a missing key, an empty list or an out-of-range index. The inversion methods group keys
 * under the values they map to and share AddValueElement, which creates each key list on first
 * use. Several lookups exist twice, once as an extension on the key and once on the dictionary,
 * and the second form forwards to the first.
 */
using System;
using System.Collections.Generic;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class CollectionsUtil
    {
        /// <summary>
        /// Example: {[a:[k1]], [b:[k2, k3]]} from {[k1:a], [k2:b], [k3:b]}
        /// </summary>
        public static Dictionary<TValue, List<TKey>> GetKeysByValue<TKey, TValue>(Dictionary<TKey, TValue> dict)
        {
            // Keys are appended in the enumeration order of dict, so each list follows that order.
            var result = new Dictionary<TValue, List<TKey>>();
            
            foreach (var pair in dict)
                AddValueElement(result, pair.Value, pair.Key);

            return result;
        }

        /// <summary>
        /// Example: {[x:[k1, k2]], [y:[k1]]} from {k1:[x, y], k2:[x]}
        /// </summary>
        public static Dictionary<T, List<TKey>> GetKeysByValueElement<TKey, T>(Dictionary<TKey, IEnumerable<T>> dict)
        {
            // A key is added once for each occurrence of a value in its sequence, so k1:[x, x]
            // yields x:[k1, k1].
            var result = new Dictionary<T, List<TKey>>();
            
            foreach (var pair in dict)
                foreach (var value in pair.Value)
                    AddValueElement(result, value, pair.Key);

            return result;
        }

        /// <summary>
        /// funcInit runs only when the key is missing, and its result is stored before it is
        /// returned.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(TKey key, Dictionary<TKey, TValue> dictionary, Func<TValue> funcInit)
        {
            if (!dictionary.ContainsKey(key)) 
                dictionary[key] = funcInit();
            
            return dictionary[key];
        }
        
        /// <summary>
        /// The new TValue is stored, so later calls with the same key return that same object.
        /// </summary>
        public static TValue GetOrAddNew<TKey, TValue>(this TKey key, Dictionary<TKey, TValue> dictionary) 
            where TValue : class, new()
        {
            if (!dictionary.ContainsKey(key)) 
                dictionary[key] = new TValue();
            
            return dictionary[key];
        }
        
        public static TValue GetOrAddNew<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) 
            where TValue : class, new()
        {
            return GetOrAddNew(key, dictionary);
        }
        
        /// <summary>
        /// The key becomes present with its default value, for example 0 for int or null for a
        /// class, so later ContainsKey checks find it.
        /// </summary>
        public static TValue GetOrAddDefault<TKey, TValue>(TKey key, Dictionary<TKey, TValue> dictionary)
        {
            if (!dictionary.ContainsKey(key)) 
                dictionary[key] = default;
            
            return dictionary[key];
        }

        /// <summary>
        /// Unlike the GetOrAdd methods, these lookups never insert a missing key.
        /// </summary>
        public static TValue GetOrNull<TKey, TValue>(this TKey key, IReadOnlyDictionary<TKey, TValue> dictionary) where TValue : class
        {
            return dictionary.ContainsKey(key) ?
                   dictionary[key] : 
                   null;
        }
        
        public static TValue GetOrDefault<TKey, TValue>(this TKey key, IReadOnlyDictionary<TKey, TValue> dictionary)
        {
            return dictionary.ContainsKey(key) ?
                   dictionary[key] : 
                   default;
        }
        
        public static TValue GetOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
        {
            return GetOrNull(key, dictionary);
        }
        
        public static TValue GetOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            return GetOrDefault(key, dictionary);
        }
        
        /// <summary>
        /// Indexes Count - 1, so an empty collection would give index -1; GetLastOrNull guards
        /// against that case.
        /// </summary>
        public static T GetLast<T>(this IReadOnlyList<T> collection)
        {
            return collection[collection.Count - 1];
        }
        
        public static T GetLastOrNull<T>(IReadOnlyList<T> collection) where T : class
        {
            return collection.Count > 0 ? 
                   GetLast(collection) : 
                   null;
        }
        
        /// <summary>
        /// Returns default for a null collection or for an index outside 0..Count-1, e.g. index 3
        /// on three items.
        /// </summary>
        public static T GetOrDefault<T>(this IReadOnlyList<T> collection, int index)
        {
            return collection != null && 
                   (index >= 0 && index < collection.Count) ?
                   collection[index] :
                   default;
        }

        /// <summary>
        /// Contains scans a list element by element, so each call costs time in proportion to the
        /// collection's size.
        /// </summary>
        public static void AddIfNotContains<T>(this ICollection<T> source, T item)
        {
            if (!source.Contains(item)) 
                source.Add(item);
        }

        /// <summary>
        /// Needs at least one element.
        /// </summary>
        public static T RemoveAndGetLast<T>(IList<T> collection)
        {
            return RemoveAndGet(collection, collection.Count - 1);
        }

        public static T RemoveAndGet<T>(this IList<T> collection, int index)
        {
            var result = collection[index];
            
            collection.RemoveAt(index);
            
            return result;
        }

        /// <summary>
        /// Does nothing unless the whole range fits. With five items, index 3 and count 2 removes
        /// the last two, while count 3 leaves the list unchanged.
        /// </summary>
        public static void RemoveRangeIfCan<T>(List<T> list, int index, int count)
        {
            if (index >= 0 && 
                count > 0 && 
                index + count <= list.Count)
                list.RemoveRange(index, count);
        }

        /// <summary>
        /// Order matters, and each pair is compared with Equals called on the element from x.
        /// </summary>
        public static bool AreEquals<T>(IReadOnlyList<T> x, IReadOnlyList<T> y)
        {
            if (x.Count != y.Count) return false;
            
            for (var i = 0; i < x.Count; i++)
                if (!x[i].Equals(y[i])) 
                    return false;
            
            return true;
        }

        /// <summary>
        /// A null list gives an empty dictionary. When two values convert to the same key, the
        /// later value overwrites the earlier one.
        /// </summary>
        public static Dictionary<TKey, TValue> InitDictionary<TKey, TValue>(IEnumerable<TValue> list, Converter<TValue, TKey> converter)
        {
            var dictionary = new Dictionary<TKey, TValue>();
            
            if (list != null)
                FillDictionary(dictionary, list, converter);
            
            return dictionary;
        }

        private static void FillDictionary<TKey, TValue>(IDictionary<TKey,TValue> dictionary, IEnumerable<TValue> list, Converter<TValue, TKey> converter)
        {
            foreach (var value in list)
                dictionary[converter(value)] = value;
        }

        /// <summary>
        /// Creates the list the first time a key is seen; after that, elements are appended to it.
        /// </summary>
        private static void AddValueElement<TKey, T>(IDictionary<TKey, List<T>> dictionary, TKey key, T el)
        {
            if (dictionary.ContainsKey(key)) 
                dictionary[key].Add(el);
            else
                dictionary[key] = new List<T> {el};
        }
    }
}
