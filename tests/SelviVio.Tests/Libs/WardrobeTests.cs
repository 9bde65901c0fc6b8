/*
 * Checks the wardrobe flow. A wardrobe assets object is found through the content steps and loaded
 * with Addressables, then handed to the module; leaving wardrobe mode makes an avatar visualizer
 * build the chosen prefab under itself. A second test builds two arms items and checks how
 * WardrobeUtil fills a material's base colours from visualization data. The static enter and exit
 * events are unsubscribed in finally so the handlers don't reach later tests.
 */
using System;
using System.Linq;
using PrinoNo.RenderingLib.Constants;
using SelviVio.Core.Services.Content.Model.Data;
using SelviVio.Core.Services.Content.Model.Enumerations;
using SelviVio.Player;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Libs
{
    public class WardrobeTests
    {
        public WardrobeTests() => World.Clear();

        [Fact]
        public void LoadedAssetsReachTheModuleWhoseExitShowsTheChosenPrefab()
        {
            // The player's wardrobe catalogue, found as ContentService finds it: through the
            // event's content steps.
            Scenes.RegisterLater(System.IO.Path.Combine(AppContext.BaseDirectory, "data"));
            var steps = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<ContentStepsObject>("Content/Steps");
            // One frame lets the load complete before Result is read.
            Host.Frame();
            // The wardrobe assets key comes from the first step of kind ContentObject.
            var step = steps.Result._steps.First(s => s._stepKind == StepKind.ContentObject);
            var loaded = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<WardrobeAssetsObject>(step._contentReference.RuntimeKey);
            Host.Frame();
            var asset = loaded.Result;
            // The prefab at index 1 is kept so the test can later check that the avatar uses an
            // instance of it, not the asset itself.
            var chosen = asset._data._customAvatarPrefabs[1];
            AvatarVisualizer visualizer = null;
            Host.Build(() => visualizer = World.Add<AvatarVisualizer>());
            IAvatarProvider provider = visualizer;
            var entered = 0;
            var changed = 0;
            Action enter = () => entered++;
            // UpdateView is subscribed to the exit event, so each exit passes its customization
            // data to the visualizer.
            Action<AvatarCustomizationData> exit = visualizer.UpdateView;
            provider.OnAvatarChanged += () => changed++;
            WardrobeModule.OnEnterWardrobeMode += enter;
            WardrobeModule.OnExitWardrobeMode += exit;
            try
            {
                // HandleLoaded hands the data to the module, which must then expose that same
                // instance.
                asset.HandleLoaded();
                Assert.Same(asset._data, WardrobeModule.WardrobeAssets);

                WardrobeModule.EnterWardrobeMode();
                // Two exits with the same prefab index must raise two avatar-changed events, yet
                // leave only one child under the visualizer.
                WardrobeModule.ExitWardrobeMode(new AvatarCustomizationData { PrefabIndex = 1 });
                WardrobeModule.ExitWardrobeMode(new AvatarCustomizationData { PrefabIndex = 1 });
                Host.Frame();
            }
            finally
            {
                WardrobeModule.OnEnterWardrobeMode -= enter;
                WardrobeModule.OnExitWardrobeMode -= exit;
            }

            Assert.Equal(1, entered);
            Assert.Equal(2, changed);
            Assert.Equal(1, visualizer.transform.childCount);
            // The built avatar sits directly under the visualizer. Its Animator is on the avatar's
            // own object and differs from the prefab's Animator.
            Assert.Same(visualizer.transform, provider.GameObject.transform.parent);
            Assert.NotSame(chosen._data._animator, provider.Animator);
            Assert.Same(provider.GameObject, provider.Animator.gameObject);
        }

        /// <summary>
        /// Builds an arms item with one main material of three colour slots: Custom1 and Custom2
        /// have no default, and Custom3 defaults to green. wasInit marks whether the colours count
        /// as already set up.
        /// </summary>
        private static ArmsItem AddArms(int id, bool wasInit)
        {
            var material = new MainMaterialData
            {
                _textures = new TexturesData { _albedo = new AssetReferenceTexture2D(""), _normal = new AssetReferenceTexture2D(""), _universal = new AssetReferenceTexture2D("") },
                _colorsData = new[]
                {
                    new ColorData { _kind = ColorApplyingKind.Custom1 },
                    new ColorData { _kind = ColorApplyingKind.Custom2 },
                    new ColorData { _kind = ColorApplyingKind.Custom3, _colorDefault = Color.green },
                },
            };
            var arms = World.Add<ArmsItem>();
            arms._data = new WardrobeAssetsData.ArmsItemData { _id = id, _wasInit = wasInit };
            arms._data._meshData._mainMaterialsData = new[] { material };
            return arms;
        }

        [Fact]
        public void ArmsTakeTheAvatarsSkinColourUnlessTheirColoursWereAlreadySetUp()
        {
            ArmsItem fresh = null;
            ArmsItem authored = null;
            Host.Build(() =>
            {
                fresh = AddArms(1, false);
                authored = AddArms(2, true);
            });
            Host.Frame();

            var skin = new Color(0.8f, 0.6f, 0.5f, 1f);
            var data = new AvatarVisualizationData();
            // Both parts get Custom1 red by id, and one skin colour is set for the whole avatar.
            data.AddPart(fresh._data, Array.Empty<DetailMaterialData>());
            data.AddPart(authored._data, Array.Empty<DetailMaterialData>());
            data.SetSpecialColor(ColorApplyingKind.Skin, skin);
            data.SetCustomColor(1, ColorApplyingKind.Custom1, Color.red);
            data.SetCustomColor(2, ColorApplyingKind.Custom1, Color.red);
            var freshMaterial = new Material((Shader)null);
            var authoredMaterial = new Material((Shader)null);
            // Part index 0 is the fresh arms and index 1 the authored arms, following the AddPart
            // order.
            WardrobeUtil.ApplyFor(freshMaterial, data, 0, 0);
            WardrobeUtil.ApplyFor(authoredMaterial, data, 1, 0);

            // Applying colours to the fresh arms marks them as set up.
            Assert.True(fresh._data._wasInit);
            // For the fresh arms, the first slot takes the skin colour instead of red, and the
            // third slot is white, ignoring its green default.
            Assert.Equal(skin, freshMaterial.GetColor(ShadersProperties.IdBaseColors[0]));
            Assert.Equal(Color.white, freshMaterial.GetColor(ShadersProperties.IdBaseColors[2]));
            // The authored arms keep their setup: red in the first slot, white where Custom2 has
            // neither a colour nor a default, and Custom3's green default.
            Assert.Equal(Color.red, authoredMaterial.GetColor(ShadersProperties.IdBaseColors[0]));
            Assert.Equal(Color.white, authoredMaterial.GetColor(ShadersProperties.IdBaseColors[1]));
            Assert.Equal(Color.green, authoredMaterial.GetColor(ShadersProperties.IdBaseColors[2]));
        }
    }
}
