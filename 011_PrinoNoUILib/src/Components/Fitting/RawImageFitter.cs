using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Components.Fitting
{
    /// <summary>
    /// Shows a texture in a raw image whose aspect ratio fitter follows the texture's proportions;
    /// a null texture hides the image.
    /// </summary>
    public class RawImageFitter : MonoBehaviour
    {
        [SerializeField] private RawImage _rawImage;
        [SerializeField] private AspectRatioFitter _aspectRatioFitter;

        public void SetTexture(Texture texture)
        {
            _rawImage.texture = texture;
            _rawImage.enabled = texture != null;

            if (texture != null && texture.height > 0 && _aspectRatioFitter != null)
                _aspectRatioFitter.aspectRatio = (float)texture.width / texture.height;
        }
    }
}
