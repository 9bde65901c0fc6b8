/*
 * Shows a texture that LoadingsModule fetches for one id, and leaves the way it is shown to
 * subclasses through ApplyTexture and ResetTexture. Set or OnEnable first looks for a cached
 * texture with GetBy. If there is none and a URL is known, the id is queued with AddToLoad. While
 * enabled, the component listens to the static OnLoadedOrClean event, which fires for any id, and
 * either applies a texture that has just arrived or hides one whose cache entry was cleaned.
 * IsPhotoActive stops an already applied texture from being applied again.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;


namespace SelviVio.Core.Modules.Loadings.Components
{
    public abstract class BaseLoadingHelper : MonoBehaviour
    {
        [SerializeField]
        private string _idToLoad;
        
        [SerializeField]
        private string _urlToLoad;
        
        public string UrlToLoad => _urlToLoad;
        
        private bool IsPhotoActive { get; set; }

        //--//
        
        protected abstract void ApplyTexture(Texture texture);
        
        protected abstract void ResetTexture();
        
        //--//

        public void Set(string idToLoad, string urlToLoad)
        {
            // Switching to a different id hides the old texture first; calling Set again with the
            // same id while a texture is shown leaves it in place.
            if (IsPhotoActive && _idToLoad != idToLoad)
                HidePhoto();
            
            _idToLoad = idToLoad;
            _urlToLoad = urlToLoad;
            ApplyTextureIfNeed();
        }

        public void ResetUrlToLoad()
        {
            // With an empty URL the handler ignores all load events and no new load is queued, but
            // a texture already shown stays.
            _urlToLoad = string.Empty;
        }
        
        public void HidePhoto()
        {
            IsPhotoActive = false;
            ResetTexture();
        }
        
        //--//

        private void OnEnable()
        {
            LoadingsModule.OnLoadedOrClean += LoadedOrCleanHandler;
            
            ApplyTextureIfNeed();
        }

        private void OnDisable()
        {
            LoadingsModule.OnLoadedOrClean -= LoadedOrCleanHandler;
        }

        private void ApplyTextureIfNeed()
        {
            if (!string.IsNullOrEmpty(_idToLoad) && !IsPhotoActive)
            {
                ApplyTextureIfCan();
                
                if (!IsPhotoActive && !string.IsNullOrEmpty(_urlToLoad))
                    LoadingsModule.AddToLoad(_idToLoad, _urlToLoad);
            }
        }

        private void LoadedOrCleanHandler()
        {
            if (string.IsNullOrEmpty(_idToLoad) || string.IsNullOrEmpty(_urlToLoad))
                return;
                
            if (IsPhotoActive)
            {
                if (LoadingsModule.GetBy(_idToLoad) == null)
                    HidePhoto();
            }
            else
                ApplyTextureIfCan();
        }

        private void ApplyTextureIfCan()
        {
            var texture = LoadingsModule.GetBy(_idToLoad);
            if (texture == null)
                return;
            
            IsPhotoActive = true;
            ApplyTexture(texture);
        }
    }
}
