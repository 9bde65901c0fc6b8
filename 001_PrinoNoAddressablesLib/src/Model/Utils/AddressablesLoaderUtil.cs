/*
 * Copies loaded assets from AddressablesModel onto renderers and into the cached material arrays,
 * following the index tables in AddressablesLoaderData. When the data is released, the indexed
 * meshes and material slots receive null instead of a lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AddressablesLib.Model.Data;

namespace PrinoNo.AddressablesLib.Model.Utils
{
    public static class AddressablesLoaderUtil
    {
        public static void ApplyMaterials<T>(IReadOnlyList<T> rs, IReadOnlyList<int> indices,
            AddressablesLoaderData data) where T : Renderer
        {
            // Indices must be as long as rs and point into _materialsData. A negative index
            // leaves that renderer as it is.
            for (int i = 0; i < rs.Count; i++)
                if (indices[i] >= 0)
                    rs[i].sharedMaterials = data._materialsData[indices[i]]._materials;
        }

        public static void ApplyMeshes<T>(IReadOnlyList<T> cs, IReadOnlyList<int> indices,
            Action<T, Mesh> setMesh, AddressablesLoaderData data) where T : Component
        {
            // Read once. When the set is released, every indexed component gets a null mesh, which
            // detaches the released asset.
            bool isReleased = data._isReleased;
            var meshKeys = data._meshKeys;

            for (int i = 0; i < cs.Count; i++)
            {
                int meshIndex = indices[i];
                if (meshIndex < 0)
                    continue;

                // Example: indices {2, -1} sets the first component's mesh from _meshKeys[2] and
                // skips the second component.
                var mesh = !isReleased ? AddressablesModel.GetAsset<Mesh>(meshKeys[meshIndex]) : null;
                setMesh(cs[i], mesh);
            }
        }

        public static void UpdateMaterialsData(AddressablesLoaderData data)
        {
            var materialKeys = data._materialKeys;
            bool isReleased = data._isReleased;

            foreach (var materialsData in data._materialsData)
            {
                // _materials must be at least as long as _keysIndices. Slot i receives the
                // material for _materialKeys[keyIndex], and a negative index keeps the slot's
                // current material.
                for (int i = 0; i < materialsData._keysIndices.Length; i++)
                {
                    int keyIndex = materialsData._keysIndices[i];
                    if (keyIndex < 0)
                        continue;

                    var material = !isReleased
                        ? AddressablesModel.GetAsset<Material>(materialKeys[keyIndex])
                        : null;

                    materialsData._materials[i] = material;
                }
            }
        }
    }
}
