/*
 * Tests the addressables helpers against assets registered under test keys: the model's per-key
 * load counting, the loader component that puts meshes and materials on renderers and takes them
 * off, the util that hands an asset only to an owner still alive, and the helper that loads a
 * scene on start. Each key is unique to its test, so load counts never carry over, and the
 * constructor clears the world before every test.
 */
using System.Collections.Generic;
using PrinoNo.AddressablesLib.Components;
using PrinoNo.AddressablesLib.Model;
using PrinoNo.AddressablesLib.Model.Data;
using PrinoNo.AddressablesLib.Model.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Addressables
{
    public class AddressablesTests
    {
        /// <summary>
        /// Clears objects left by earlier tests, so FindObjectOfType only sees this test's objects.
        /// </summary>
        public AddressablesTests() => World.Clear();

        /// <summary>
        /// Returns the asset so the test can compare what comes back by reference.
        /// </summary>
        private static T Register<T>(string key, T asset)
        {
            UnityEngine.AddressableAssets.Addressables.RegisterAsset(key, asset);
            return asset;
        }

        private static bool IsLoaded(string key) => UnityEngine.AddressableAssets.Addressables.IsLoaded(key);

        [Fact]
        public void ModelCountsEachLoadOfAKeyAndReleasesOneLoadAtATime()
        {
            var mesh = Register("addr-model-mesh", new Mesh());
            var keys = new List<string> { "addr-model-mesh" };
            // Game code runs on the player's main thread, whose context a frame sets up.
            Host.Frame();

            // Two loads of one key: the first release must leave the asset loaded.
            var first = AddressablesModel.LoadAssets<Mesh>(keys);
            var second = AddressablesModel.LoadAssets<Mesh>(keys);
            Assert.True(Host.FramesUntil(() => first.IsCompleted && second.IsCompleted, 10));
            Assert.Same(mesh, AddressablesModel.GetAsset<Mesh>("addr-model-mesh"));

            AddressablesModel.ReleaseAssets<Mesh>(keys);
            Assert.True(IsLoaded("addr-model-mesh"));
            Assert.Same(mesh, AddressablesModel.GetAsset<Mesh>("addr-model-mesh"));

            // The last two releases bring the key to unloaded, and GetAsset then returns null.
            AddressablesModel.ReleaseAssets<Mesh>(keys);
            AddressablesModel.ReleaseAssets<Mesh>(keys);
            Assert.False(IsLoaded("addr-model-mesh"));
            Assert.Null(AddressablesModel.GetAsset<Mesh>("addr-model-mesh"));
        }

        [Fact]
        public void LoaderAppliesItsAssetsOnEnableAndTakesThemOffOnDisable()
        {
            var mesh = Register("addr-loader-mesh", new Mesh());
            var material = Register("addr-loader-material", new Material(Shader.Find("addr-loader")));
            var states = new List<bool>();
            // Records the loading flag at each change, so the test can see the whole sequence.
            void Record() => states.Add(AddressablesLoaderModel.IsLoading);
            AddressablesLoaderModel.OnLoadingStateChanged += Record;
            // Game code runs on the player's main thread, whose context a frame sets up.
            Host.Frame();

            AddressablesLoader loader = null;
            MeshFilter filter = null;
            MeshRenderer meshRenderer = null;
            // A second renderer whose index is negative keeps its own material.
            MeshRenderer ownRenderer = null;
            var own = new Material(Shader.Find("addr-loader-own"));
            Host.Build(() =>
            {
                var go = new GameObject("loaded");
                filter = go.AddComponent<MeshFilter>();
                meshRenderer = go.AddComponent<MeshRenderer>();
                ownRenderer = new GameObject("own").AddComponent<MeshRenderer>();
                ownRenderer.sharedMaterials = new[] { own };
                loader = go.AddComponent<AddressablesLoader>();
                // The arrays are parallel: filter 0 takes mesh key 0, renderer 0 takes materials
                // entry 0, and renderer 1 has index -1, so nothing is loaded for it.
                loader._data = new AddressablesLoaderData
                {
                    _meshKeys = new[] { "addr-loader-mesh" },
                    _materialKeys = new[] { "addr-loader-material" },
                    _meshFilters = new[] { filter },
                    _filtersMeshIndices = new[] { 0 },
                    _meshRenderers = new[] { meshRenderer, ownRenderer },
                    _renderersMaterialsIndices = new[] { 0, -1 },
                    _materialsData = new[]
                    {
                        new AddressablesLoaderData.MaterialsData { _keysIndices = new[] { 0 }, _materials = new Material[1] },
                    },
                };
            });

            try
            {
                // Loading is already on right after the build and is expected off within 10
                // frames.
                Assert.True(AddressablesLoaderModel.IsLoading);
                Assert.True(Host.FramesUntil(() => !AddressablesLoaderModel.IsLoading, 10));
                // Exactly one change to loading and one back.
                Assert.Equal(new[] { true, false }, states);
                Assert.Same(mesh, filter.sharedMesh);
                Assert.Same(material, meshRenderer.sharedMaterials[0]);
                Assert.Same(own, ownRenderer.sharedMaterials[0]);

                // Disabling takes the mesh and loaded material off at once and releases both keys,
                // while the own material stays.
                loader.enabled = false;
                Assert.Null(filter.sharedMesh);
                Assert.Null(meshRenderer.sharedMaterials[0]);
                Assert.Same(own, ownRenderer.sharedMaterials[0]);
                Assert.False(IsLoaded("addr-loader-mesh"));
                Assert.False(IsLoaded("addr-loader-material"));
            }
            finally
            {
                // The event is static, so the handler is removed even when an assert fails.
                AddressablesLoaderModel.OnLoadingStateChanged -= Record;
            }
        }

        [Fact]
        public void UtilHandsTheAssetToALiveOwnerAndReleasesItWhenTheOwnerIsGone()
        {
            var texture = Register("addr-util-texture", new Texture2D(2, 2));
            var liveReference = new AssetReference("addr-util-texture");
            var goneReference = new AssetReference("addr-util-texture");
            var live = new GameObject("live");
            var gone = new GameObject("gone");
            var received = new List<Texture2D>();

            // Both references point at one texture; only the second owner is destroyed before the
            // load finishes.
            AddressablesUtil.LoadAssetAsync<Texture2D>(liveReference, live, received.Add);
            AddressablesUtil.LoadAssetAsync<Texture2D>(goneReference, gone, received.Add);
            Object.DestroyImmediate(gone);
            Host.Frames(2);

            // The texture is handed over once, to the live owner only, and the gone owner's
            // reference is released.
            Assert.Equal(new[] { texture }, received);
            Assert.True(liveReference.IsValid());
            Assert.False(goneReference.IsValid());

            // Releasing the live reference unloads the key, since no other load of it is left.
            AddressablesUtil.Release(liveReference);
            Assert.False(IsLoaded("addr-util-texture"));
        }

        public class SceneMarker : MonoBehaviour
        {
        }

        [Fact]
        public void SceneHelperLoadsItsSceneOnStart()
        {
            // The registered scene adds a marker, which shows where the scene's content was
            // created.
            UnityEngine.AddressableAssets.Addressables.RegisterScene("addr-helper-scene",
                () => World.Add<SceneMarker>());

            Host.Build(() => World.Add<SceneAddressableHelper>()
                .Set("_sceneReference", new AssetReference("addr-helper-scene"))
                .Set("_loadSceneMode", LoadSceneMode.Additive));

            // The marker's scene name shows it was created in the loaded scene, not in the test's
            // own.
            Assert.True(Host.FramesUntil(() => Object.FindObjectOfType<SceneMarker>() != null, 10));
            Assert.Equal("addr-helper-scene", Object.FindObjectOfType<SceneMarker>().gameObject.scene.name);
            Assert.True(SceneManager.GetSceneByName("addr-helper-scene").isLoaded);
        }
    }
}
