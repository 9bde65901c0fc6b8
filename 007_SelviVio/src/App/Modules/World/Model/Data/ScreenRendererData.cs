/*
 * Holds one screen renderer's settings along with its saved original materials and position, so
 * video materials can be swapped in and out and chromakey offsets applied without drift.
 * SaveSourceValues must run first, because SetMaterial and ApplyChromakeyOffset read what it
 * stores.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace SelviVio.App.Modules.World.Model.Data
{
    [Serializable]
    public class ScreenRendererData
    {
        [SerializeField]
        public Renderer Renderer;

        /// <summary>
        /// Values serialized under the name MaterialVideoDisable still load into this field.
        /// </summary>
        [FormerlySerializedAs("MaterialVideoDisable")]
        [SerializeField]
        public Material ScreenMaterialToReplaceOnVideo;

        [SerializeField]
        public bool DisableRendererIfVideoIsntPlaying = true;

        [SerializeField]
        public bool UsePositionChromakeyOffset = true;

        [SerializeField]
        public bool AvailableToUseChromakey;

        private Material[] _sourceMaterials;
        private Transform _transform;
        private Vector3 _startPosition;

        public void SaveSourceValues()
        {
            _sourceMaterials = Renderer.sharedMaterials;

            _transform = Renderer.transform;
            _startPosition = _transform.position;
        }

        public void SetMaterial(Material material)
        {
            if (material == null)
            {
                // The original materials come back only if some were saved and the screen is not
                // set to hide; restoring leaves Renderer.enabled as it was.
                if (_sourceMaterials != null && _sourceMaterials.Length > 0 &&
                    !DisableRendererIfVideoIsntPlaying)
                {
                    Renderer.sharedMaterials = _sourceMaterials;
                }
                else
                {
                    Renderer.enabled = false;
                }
                return;
            }

            // A renderer with zero or one saved material gets a single slot.
            int length = 1;
            if (_sourceMaterials != null && _sourceMaterials.Length > 1)
            {
                length = _sourceMaterials.Length;
            }

            Material[] materials = new Material[length];
            for (int i = 0; i < length; i++)
            {
                // Example: saved [frame, placeholder] with placeholder as the target gives [frame,
                // video]; with no target, every slot gets the video material.
                materials[i] = ScreenMaterialToReplaceOnVideo == null ||
                    _sourceMaterials[i].Equals(ScreenMaterialToReplaceOnVideo) ?
                    material : _sourceMaterials[i];
            }

            Renderer.enabled = true;
            Renderer.sharedMaterials = materials;
        }

        public void ApplyChromakeyOffset(ChromakeyShaderData chromakeyShaderData)
        {
            if (UsePositionChromakeyOffset)
            {
                Vector3 offset = chromakeyShaderData.OffsetZ * _transform.forward +
                    chromakeyShaderData.OffsetY * _transform.up +
                    chromakeyShaderData.OffsetX * _transform.right;
                // Position is set from the saved start each time, so repeated calls do not add up.
                _transform.position = _startPosition + offset;
            }
            else
            {
                _transform.position = _startPosition;
            }
        }
    }
}
