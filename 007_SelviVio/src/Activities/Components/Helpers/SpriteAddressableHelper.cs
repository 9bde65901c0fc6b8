/*
 * Loads an addressable sprite into an Image on enable and releases it on disable. The image is
 * kept transparent until loading completes.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace SelviVio.Activities.Components.Helpers
{
	public class SpriteAddressableHelper : MonoBehaviour
	{
		[SerializeField] private Image					 _image;
		[SerializeField] private AssetReference			 _assetReference;

		private bool 									_isLoaded;
		private Color _startColor;

		private void Awake()
		{
			_startColor = _image.color;
		}

		private void OnEnable()
		{
			if(!_isLoaded)
			{
				_image.color = Color.clear;
				_assetReference.LoadAssetAsync<Sprite>().Completed += LoadCompleteHandler;
			}
		}

		private void OnDisable()
		{
			if(_isLoaded)
			{
				_isLoaded = false;
				_image.sprite = null;
				
				_assetReference.ReleaseAsset();
				// After releasing, unused assets are unloaded so the sprite's memory can be
				// reclaimed.
				Resources.UnloadUnusedAssets();
			}
		}
		
		private void LoadCompleteHandler(AsyncOperationHandle<Sprite> handler)
		{
			// If the component was disabled before loading finished, the loaded asset is released
			// at once instead of shown.
			if(enabled)
			{
				_isLoaded = true;
				
				_image.sprite = handler.Result;
				_image.color = _startColor;
			}
			else
				_assetReference.ReleaseAsset();
		}
	}
}
