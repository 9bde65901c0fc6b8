/*
 * Shows a loaded texture through a RawImageFitter and turns the photo GameObject on; resetting
 * only turns the object off and leaves the last texture on the fitter.
 */
using PrinoNo.UILib.Components.Fitting;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Core.Modules.Loadings.Components
{
    public class LoadingHelperUi : BaseLoadingHelper
    {
        [SerializeField]
        private GameObject _gameObjectPhoto;
        
        [SerializeField]
        private RawImageFitter _rawImageFitterPhoto;

        //--//
        
        protected override void ApplyTexture(Texture texture)
        {
            _rawImageFitterPhoto.SetTexture(texture);
            _gameObjectPhoto.SetActive(true);
        }
        
        protected override void ResetTexture() => _gameObjectPhoto.SetActive(false);
    }
}
