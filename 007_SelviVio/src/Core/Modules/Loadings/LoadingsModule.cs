/*
 * Downloads textures by string id, caches them in static dictionaries and announces each stored or
 * cleaned texture through OnLoadedOrClean. Update loads ids queued with AddToLoad one at a time:
 * _isLoadingNow blocks new starts until the success or fail callback from TryLoad clears it. A
 * failed id goes to a retry list, which is served only when no fresh ids wait and MinRetryInterval
 * seconds have passed since the last failure. Load and LoadFile are separate, uncached downloads
 * that run as coroutines on the instance and hand back the download handler or a file path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrinoNo.CoreLib.Patterns.Singleton;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.AssFramework.Core.Modules;
using UnityEngine;
using UnityEngine.Networking;


namespace SelviVio.Core.Modules.Loadings
{
    public class LoadingsModule : BaseMonoModule<LoadingsModule>
    {
        public const string UserPrefix = "u";
        
        public const string ChatPrefix = "c";
        
        public const string EventPrefix = "e";
        
        public const string TempPrefix = "t";

        /// <summary>
        /// Starting with an empty handler lets the event be raised without subscribers and without
        /// a null check.
        /// </summary>
        public static event Action OnLoadedOrClean = () => {};
        
        private const float MinRetryInterval = 2;
        
        private const int MaxNumTrying = 3;
        
        private static readonly Dictionary<string, Texture2D> TextureById = new Dictionary<string, Texture2D>();
        
        private static readonly Dictionary<string, string> UrlById = new Dictionary<string, string>();

        private static readonly Dictionary<string, int> NumTryingById = new Dictionary<string, int>();
        
        //--//
        
        private readonly List<string> _idsToLoad = new List<string>();
        
        private readonly List<string> _idsToRetryLoad = new List<string>();

        private bool _isLoadingNow;

        private float _lastFailTime;

        //--//
        
        public static void LoadFor(string id, string url, Action onSuccess, Action onFail) =>
            Instance.LoadForImpl(id, url, onSuccess, onFail);

        public static void Clean(string id)
        {
            // Removing the id from both queues as well as from UrlById keeps every queued id
            // backed by a URL, which TryLoad reads without checking.
            Instance._idsToLoad.Remove(id);
            Instance._idsToRetryLoad.Remove(id);
            
            UrlById.Remove(id);
            TextureById.Remove(id);
            // Raised so that helpers showing this id find GetBy now returning null and hide it.
            OnLoadedOrClean();
        }

        public static Texture2D GetBy(string id) =>
            TextureById.ContainsKey(id) ? TextureById[id] : default;
        
        public static string GetUrlBy(string id) =>
            UrlById.ContainsKey(id) ? UrlById[id] : string.Empty;
        
        //--//
        
        public static void AddToLoad(string id, string url)
        {
            UrlById[id] = url;
            
            // An id that is already cached or already queued is not queued twice; only its URL is
            // updated.
            if (!TextureById.ContainsKey(id) && !Instance._idsToLoad.Contains(id))
                Instance._idsToLoad.Add(id);
        }
        
        public static void Load(string url, Action<float> onProgress,
            Action<DownloadHandler> onSuccess, Action onFail)
        {
            Instance.StartCoroutine(LoadCoroutine(url, false, string.Empty,
                onProgress, onSuccess, null, onFail));
        }
        
        public static void LoadFile(string url, string path, Action<float> onProgress,
            Action<string> onSuccess, Action onFail)
        {
            Instance.StartCoroutine(LoadCoroutine(url, true, path, onProgress,
                null, onSuccess, onFail));
        }

        // --

        private void Update() => LoadIfNeed();

        private void LoadIfNeed()
        {
            if (_isLoadingNow)
                return;

            if (_idsToLoad.Count > 0)
            {
                TryLoad(_idsToLoad);
                return;
            }

            // Fresh ids always go before retries, and retries also wait out the interval: after a
            // failure at Time.time 10, the next retry can start once Time.time passes 12.
            if (_idsToRetryLoad.Count > 0 && Time.time > _lastFailTime + MinRetryInterval)
                TryLoad(_idsToRetryLoad);
        }

        private void TryLoad(IList<string> ids)
        {
            var id = ids.RemoveAndGet(0);
            var url = UrlById[id];
            
            _isLoadingNow = true;
            // A success only clears the busy flag; a failure goes through HandleLoadingFail, which
            // clears the flag too and decides whether to retry.
            LoadForImpl(id, url,
                () => _isLoadingNow = false,
                () => HandleLoadingFail(id));
        }
        
        /// <summary>
        /// Public LoadFor calls this directly, so those loads skip the queue and ignore the busy
        /// flag.
        /// </summary>
        private void LoadForImpl(string id, string url, Action onSuccess, Action onFail)
        {
            UrlById[id] = url;
            
            this.LoadTexture(string.Empty, url, t =>
            {
                if (t != null)
                {
                    // An id cleaned while its load was in flight does not get its texture back.
                    if (UrlById.ContainsKey(id))
                    {
                        TextureById[id] = t;
                        OnLoadedOrClean();
                    }
                    onSuccess();
                }
                else
                    onFail();
            });
        }

        private void HandleLoadingFail(string id)
        {
            _lastFailTime = Time.time;
            _isLoadingNow = false;
            
            // An id cleaned while its load was in flight is not queued again.
            if (!UrlById.ContainsKey(id))
                return;
            
            var numTrying = CollectionsUtil.GetOrAddDefault(id, NumTryingById);
            // For a new id counted from 0, the first two failures store 1 and 2 and queue a retry.
            // The third reaches MaxNumTrying of 3, so the count is dropped and the id is not
            // queued again.
            if (++numTrying < MaxNumTrying)
            {
                NumTryingById[id] = numTrying;
                Instance._idsToRetryLoad.Add(id);
            } else
                NumTryingById.Remove(id);
        }
        
        //--//

        private static IEnumerator LoadCoroutine(string url, bool useFile, string path,
            Action<float> onProgress, Action<DownloadHandler> onSuccessData,
            Action<string> onSuccessFile, Action onFail)
        {
            // Progress is reported as 0, then once per frame while the request runs, then 1,
            // whether or not the request succeeded.
            onProgress?.Invoke(0);

            var request = UnityWebRequest.Get(url);
            // A file handler writes the body to path; a buffer handler keeps it in memory for
            // onSuccess.
            request.downloadHandler = useFile ? new DownloadHandlerFile(path) : new DownloadHandlerBuffer();
            request.SendWebRequest();

            while (!request.isDone)
            {
                onProgress?.Invoke(request.downloadProgress);
                yield return null;
            }

            onProgress?.Invoke(1);
            
            HandleRequestFinished(useFile, path, onSuccessData, onSuccessFile, onFail, request);
        }

        private static void HandleRequestFinished(bool useFile, string path, Action<DownloadHandler> onSuccessData,
            Action<string> onSuccessFile, Action onFail, UnityWebRequest request)
        {
            // Only Result.Success counts as success; any other result calls onFail, and callbacks
            // that are absent are skipped.
            if (request.result == UnityWebRequest.Result.Success)
            {
                if (useFile)
                    onSuccessFile?.Invoke(path);
                else
                    onSuccessData?.Invoke(request.downloadHandler);
            }
            else
                onFail?.Invoke();
        }
    }
}
