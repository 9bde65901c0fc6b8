/*
 * Ties Addressables operations to a GameObject: results are delivered only while that object
 * exists and is active in the hierarchy. Otherwise the new instance or asset is released at once.
 * References still loading are released when their load finishes, and objects not created through
 * Addressables fall back to Destroy.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace PrinoNo.AddressablesLib.Model.Utils
{
    public static class AddressablesUtil
    {
        public static void ReleaseAndDestroy(GameObject gameObject)
        {
            // ReleaseInstance returns false for objects that Addressables did not instantiate, and
            // those are destroyed normally instead.
            if (!Addressables.ReleaseInstance(gameObject))
                UnityEngine.Object.Destroy(gameObject);
        }

        public static void InstantiateAsync(AssetReference reference, GameObject stateGameObject,
            Action<GameObject> onComplete)
        {
            reference.InstantiateAsync(null).Completed += handle =>
            {
                var result = handle.Result;

                if (stateGameObject != null && stateGameObject.activeInHierarchy)
                    onComplete(result);
                else
                    ReleaseAndDestroy(result);
            };
        }

        public static void LoadAssetAsync<T>(AssetReference reference, GameObject stateGameObject, Action<T> onComplete)
        {
            // A finished handle delivers at once, a running one gets a listener, and an invalid
            // reference starts a new load.
            bool isValid = reference.IsValid();
            var handle = reference.OperationHandle;

            if (isValid && handle.IsDone)
                HandleCompleted<T>(handle, reference, stateGameObject, onComplete);
            else if (isValid)
                handle.Completed +=
                    h => HandleCompleted<T>(h, reference, stateGameObject, onComplete);
            else
                reference.LoadAssetAsync<T>().CompletedTypeless +=
                    h => HandleCompleted<T>(h, reference, stateGameObject, onComplete);
        }

        public static void Release(AssetReference reference)
        {
            // While a load is still in progress, the release waits until the handle completes.
            if (reference.IsValid() && !reference.IsDone)
                reference.OperationHandle.Completed += _ => reference.ReleaseAsset();
            else
                reference.ReleaseAsset();
        }

        private static void HandleCompleted<T>(AsyncOperationHandle handle, AssetReference reference,
            GameObject stateGameObject, Action<T> onComplete)
        {
            if (stateGameObject != null && stateGameObject.activeInHierarchy)
                onComplete((T)handle.Result);
            else
                reference.ReleaseAsset();
        }
    }
}
