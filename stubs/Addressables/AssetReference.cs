// Stand-in for Addressables' AssetReference and its typed forms: a serialized GUID that serves as
// the runtime key, plus the handle of the reference's own load (LoadAssetAsync / ReleaseAsset).
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// This stub's reference has no sub-object name, so RuntimeKey is always the GUID alone, unlike
    /// Addressables, whose RuntimeKey for a sub-object reference is the GUID followed by the
    /// sub-object name in brackets.
    /// </summary>
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = string.Empty;
        private AsyncOperationHandle _operation;

        public AssetReference()
        {
        }

        public AssetReference(string guid) => m_AssetGUID = guid ?? string.Empty;

        public virtual string AssetGUID => m_AssetGUID;

        public virtual object RuntimeKey => m_AssetGUID ?? string.Empty;

        public AsyncOperationHandle OperationHandle => _operation;

        public bool IsDone => _operation.IsDone;

        public virtual Object Asset => _operation.IsValid() && _operation.IsDone ? _operation.Result as Object : null;

        public bool IsValid() => _operation.IsValid();

        /// <summary>Loads through Addressables and keeps the handle; a second load before ReleaseAsset is an error and returns the first handle.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (_operation.IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return _operation.Convert<TObject>();
            }
            var handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            _operation = handle;
            return handle;
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);

        public virtual bool ReleaseInstance(GameObject obj) => Addressables.ReleaseInstance(obj);

        public virtual void ReleaseAsset()
        {
            if (!_operation.IsValid())
            {
                Debug.LogWarning("Cannot release a null or unloaded asset.");
                return;
            }
            Addressables.Release(_operation);
            _operation = default;
        }

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        protected AssetReferenceT()
        {
        }

        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        private AssetReferenceSprite()
        {
        }

        public AssetReferenceSprite(string guid) : base(guid)
        {
        }
    }

    [Serializable]
    public class AssetReferenceTexture2D : AssetReferenceT<Texture2D>
    {
        private AssetReferenceTexture2D()
        {
        }

        public AssetReferenceTexture2D(string guid) : base(guid)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneInstance(Scene scene) => Scene = scene;

        public Scene Scene { get; }
    }
}
