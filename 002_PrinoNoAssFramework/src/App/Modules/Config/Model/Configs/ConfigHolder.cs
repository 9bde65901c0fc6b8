/*
 * Scene component that owns a serialized config of type T, publishes it to ConfigModule on Awake
 * and clears it on destroy. By default it also moves itself to the root and survives scene loads.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PrinoNo.AssFramework.App.Modules.Config.Model.Configs
{
    public abstract class ConfigHolder<T> : MonoBehaviour
        where T : new()
    {
        [FormerlySerializedAs("_holderTarget")] [SerializeField] private T _config = new T();
        [SerializeField] private bool _dontDestroyOnLoad = true;


        public T GetConfig() { return _config; }

        
        private void Awake()
        {
            ConfigModule.UpdateConfig(_config);

            if (_dontDestroyOnLoad)
            {
                // DontDestroyOnLoad applies only to root objects, hence the detach first.
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnDestroy()
        {
            ConfigModule.ResetContainer<T>();
        }
    }
}
