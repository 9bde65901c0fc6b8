/*
 * A serializable description of which addressable meshes and materials go onto which components.
 * The index arrays run parallel to the component arrays and point into _meshKeys or
 * _materialsData, where a negative value means the component is left untouched. Each MaterialsData
 * maps its slots to indices in _materialKeys and caches the loaded materials.
 */
using System;
using UnityEngine;

namespace PrinoNo.AddressablesLib.Model.Data
{
    [Serializable]
    public class AddressablesLoaderData
    {
        /// <summary>
        /// Starts as true so that the first OnEnable triggers a load.
        /// </summary>
        public bool _isReleased = true;
        public bool _toReleaseOnDisable = true;
        public int[] _filtersMeshIndices = Array.Empty<int>();
        public int[] _renderersMaterialsIndices = Array.Empty<int>();
        public int[] _skinnedMeshIndices = Array.Empty<int>();
        public int[] _skinnedMaterialsIndices = Array.Empty<int>();

        public MeshFilter[] _meshFilters = Array.Empty<MeshFilter>();
        public MeshRenderer[] _meshRenderers = Array.Empty<MeshRenderer>();
        public SkinnedMeshRenderer[] _skinnedRenderers = Array.Empty<SkinnedMeshRenderer>();

        public string[] _meshKeys = Array.Empty<string>();
        public string[] _materialKeys = Array.Empty<string>();
        public MaterialsData[] _materialsData = Array.Empty<MaterialsData>();

        [Serializable]
        public class MaterialsData
        {
            public int[] _keysIndices = Array.Empty<int>();
            public Material[] _materials = Array.Empty<Material>();
        }
    }
}
