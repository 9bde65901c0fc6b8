/*
 * Applies a loaded texture as the main texture of one material on a Renderer. On first use it
 * copies the renderer's shared material array, puts a clone of the material at _materialIndex into
 * the copy and assigns the array back, so other renderers that share the original material keep
 * their texture. OnDestroy destroys that clone.
 */
using System;
using UnityEngine;

namespace SelviVio.Core.Modules.Loadings.Components
{
    public class LoadingHelper : BaseLoadingHelper
    {
        [SerializeField]
        private int _materialIndex;
        
        [SerializeField]
        private Renderer _renderer;
        
        private Material Material { get; set; }

        //--//
        
        protected override void ApplyTexture(Texture texture)
        {
            if (Material == null)
            {
                var sharedMaterials = _renderer.sharedMaterials;
                var materials = new Material[sharedMaterials.Length];
                Array.Copy(sharedMaterials, materials, sharedMaterials.Length);
                
                // _materialIndex must fall within the shared material array, or the indexing
                // throws.
                materials[_materialIndex] = Material = Instantiate(sharedMaterials[_materialIndex]);
                _renderer.sharedMaterials = materials;
            }

            Material.mainTexture = texture;
        }
        
        protected override void ResetTexture()
        {
            if (Material != null)
                Material.mainTexture = null;
        }
        
        //--//

        private void OnDestroy()
        {
            if (Material != null)
            {
                Destroy(Material);
                Material = null;
            }
        }
    }
}
