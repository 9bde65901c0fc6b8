/*
 * On Start, begins loading the scene set in the inspector through Addressables, in the chosen load
 * mode. The returned handle is not kept.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace PrinoNo.AddressablesLib.Components
{
    public class SceneAddressableHelper : MonoBehaviour
    {
        [SerializeField] private AssetReference _sceneReference;
        [SerializeField] private LoadSceneMode _loadSceneMode;

        private void Start()
        {
            Addressables.LoadSceneAsync(_sceneReference.RuntimeKey, _loadSceneMode);
        }
    }
}
