/*
 * Sets the IdState integer on the renderer's material, which is fetched on first use.
 */
using SelviVio.Core.Constants;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common {
    public class CharacterQuad : MonoBehaviour {
        private Material _material;
        [SerializeField] public Renderer _renderer;

        private Material Material {
            get {
                if (ReferenceEquals(_material, null)) {
                    // Renderer.material yields an instance for this renderer, so the state affects
                    // only this renderer.
                    _material = _renderer.material;
                }

                return _material;
            }
        }

        public void SetState(int state) {
            Material.SetInt(ShadersProperties.IdState, state);
        }
    }
}
