/*
 * Loads and releases the asset sets described by AddressablesLoaderData and tracks which sets are
 * still loading. Load marks a set as loading, awaits its meshes and then its materials through
 * AddressablesModel, refreshes the cached material arrays, runs the callback and then unmarks the
 * set. Release drops one handle per key and clears the cached materials. ApplyToComponents then
 * copies the current assets onto renderers, or nulls if the set is released. The loading list
 * drives IsLoading, the state-change event and CallWhenNoLoading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using PrinoNo.AddressablesLib.Model.Data;
using PrinoNo.AddressablesLib.Model.Utils;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.AddressablesLib.Model
{
    public static class AddressablesLoaderModel
    {
        private static readonly Action<MeshFilter, Mesh> FilterSetMesh = (f, m) => f.sharedMesh = m;
        private static readonly Action<SkinnedMeshRenderer, Mesh> SkinnedSetMesh = (s, m) => s.sharedMesh = m;

        /// <summary>
        /// A set is added only if it is not already present, so IsLoading stays true while any load
        /// is pending.
        /// </summary>
        private static readonly List<AddressablesLoaderData> DataInLoading
            = new List<AddressablesLoaderData>();

        private static readonly WaitWhile WaitWhileLoading = new(() => IsLoading);

        /// <summary>
        /// Raised only on transitions: when the first set starts loading and when the last one
        /// finishes.
        /// </summary>
        public static event Action OnLoadingStateChanged = () => { };
        public static bool IsLoading => DataInLoading.Count > 0;

        public static void ApplyToComponents(AddressablesLoaderData data)
        {
            AddressablesLoaderUtil.ApplyMeshes(data._meshFilters, data._filtersMeshIndices, FilterSetMesh, data);

            AddressablesLoaderUtil.ApplyMeshes(data._skinnedRenderers, data._skinnedMeshIndices,
                SkinnedSetMesh, data);

            AddressablesLoaderUtil.ApplyMaterials(data._meshRenderers, data._renderersMaterialsIndices, data);
            AddressablesLoaderUtil.ApplyMaterials(data._skinnedRenderers, data._skinnedMaterialsIndices, data);
        }

        /// <summary>
        /// Fire-and-forget. The callback runs before the set leaves the loading list, so code
        /// triggered by onComplete still sees IsLoading as true.
        /// </summary>
        public static async void Load(AddressablesLoaderData data, Action onComplete)
        {
            AddInLoading(data);

            await Load(data);

            onComplete?.Invoke();

            RemoveInLoading(data);
        }

        public static void Release(AddressablesLoaderData data)
        {
            // Set first so that UpdateMaterialsData writes nulls instead of looking up assets that
            // are being released.
            data._isReleased = true;

            AddressablesModel.ReleaseAssets<Mesh>(data._meshKeys);
            AddressablesModel.ReleaseAssets<Material>(data._materialKeys);

            AddressablesLoaderUtil.UpdateMaterialsData(data);
        }

        public static void CallWhenNoLoading(Action action)
        {
            // The action always runs on a later frame, even when nothing is loading.
            CoroutinesUtil.DefaultHolder.StartCoroutine(WaitLoadingCoroutine(action));
        }

        private static async Task Load(AddressablesLoaderData data)
        {
            // Cleared before the awaits, so the lookups in UpdateMaterialsData after loading use
            // the new handles.
            data._isReleased = false;

            await AddressablesModel.LoadAssets<Mesh>(data._meshKeys);
            await AddressablesModel.LoadAssets<Material>(data._materialKeys);

            AddressablesLoaderUtil.UpdateMaterialsData(data);
        }

        private static void AddInLoading(AddressablesLoaderData data)
        {
            if (!DataInLoading.Contains(data))
            {
                DataInLoading.Add(data);
                if (DataInLoading.Count == 1)
                    OnLoadingStateChanged();
            }
        }

        private static void RemoveInLoading(AddressablesLoaderData data)
        {
            if (DataInLoading.Count > 0)
            {
                DataInLoading.Remove(data);
                if (DataInLoading.Count == 0)
                    OnLoadingStateChanged();
            }
        }

        private static IEnumerator WaitLoadingCoroutine(Action action)
        {
            // Waiting three frames before the check lets loads started during those frames join
            // the list first.
            yield return null;
            yield return null;
            yield return null;
            yield return WaitWhileLoading;
            yield return null;
            yield return null;
            yield return null;

            action?.Invoke();
        }
    }
}
