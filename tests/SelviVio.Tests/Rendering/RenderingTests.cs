/*
 * Checks the custom render pipeline through four Unity features. The first is how quality levels
 * set the shader-tier keywords and MSAA. The second is which passes the renderer queues for the
 * main camera at each tier. The third is how the culling module packs its zones for the occlusion
 * shader and then shows, hides or re-layers their renderers from the read-back states. The fourth
 * is how a distance LOD group picks a level from the camera's distance. Quality settings are
 * global, so any test that changes the level puts the top level back before it ends.
 */
using System.Collections.Generic;
using System.Linq;
using PrinoNo.RenderingLib.Constants;
using PrinoNo.RenderingLib.Model;
using PrinoNo.RenderingLib.Model.Interfaces;
using PrinoNo.RenderingLib.Modules.Culling;
using PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders;
using PrinoNo.RenderingLib.Modules.Culling.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Lod.Components;
using PrinoNo.RenderingLib.Modules.Lod.Model.Data;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Utils;
using SelviVio.Player;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Rendering
{
    public class RenderingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with no root objects
        /// left over from the one before.
        /// </summary>
        public RenderingTests() => World.Clear();

        /// <summary>
        /// The highest quality index. QualitySettings.names lists one name per level, so its length
        /// minus one is the top level.
        /// </summary>
        private static int TopQuality => QualitySettings.names.Length - 1;

        [Fact]
        public void QualityUtilSetsTheShaderTierKeywordsAndMsaaFromTheQualityLevel()
        {
            // A fresh pipeline asset is installed so that its msaaSampleCount can be read after
            // each SetupQuality call.
            var asset = UniversalRenderPipelineAsset.Create();
            QualitySettings.renderPipeline = asset;
            var tiers = new List<(ShadersQualityKind, bool, bool, int, int)>();
            // The order top, next below, lowest matches the indices of tiers that the asserts
            // check.
            foreach (var level in new[] { TopQuality, TopQuality - 1, 0 })
            {
                QualitySettings.SetQualityLevel(level);
                // Each entry takes the kind that SetupQuality returns and the state it left
                // behind: both tier keywords, the global antiAliasing value and the asset's MSAA
                // sample count.
                tiers.Add((QualityUtil.SetupQuality(), Shader.IsKeywordEnabled(ShadersKeywords.ShadersUltra),
                           Shader.IsKeywordEnabled(ShadersKeywords.ShadersMedium), QualitySettings.antiAliasing, asset.msaaSampleCount));
            }
            // This puts the global level back so that later tests start at the top tier.
            QualitySettings.SetQualityLevel(TopQuality);

            // Only the top tier turns on the Ultra keyword and 4x MSAA. Every tier below it turns
            // antialiasing off (0) and leaves a sample count of 1.
            Assert.Equal((ShadersQualityKind.Ultra, true, false, 4, 4), tiers[0]);
            Assert.Equal((ShadersQualityKind.Medium, false, true, 0, 1), tiers[1]);
            // The lowest level reports Low and turns on neither keyword.
            Assert.Equal((ShadersQualityKind.Low, false, false, 0, 1), tiers[2]);
        }

        /// <summary>Takes the renderer's queue while it renders: handlers run inside the pre-render pass.</summary>
        private class PassesProbe : IPreRenderHandler
        {
            /// <summary>
            /// This must be set before rendering, because HandlePreRender reads it.
            /// </summary>
            public ScriptableRenderer Renderer;
            public Camera Camera;
            /// <summary>
            /// This stays null until the handler runs during a render.
            /// </summary>
            public List<ScriptableRenderPass> Passes;

            /// <summary>
            /// ToList takes a snapshot, because the renderer's active list is empty again once the
            /// frame ends.
            /// </summary>
            public void HandlePreRender(ScriptableRenderContext context, CommandBuffer cmd, Camera camera)
            {
                Camera = camera;
                Passes = Renderer.ActivePasses.ToList();
            }
        }

        /// <summary>
        /// Each row gives a quality level, whether the opaque texture is on, and the expected draw
        /// passes in queue order. The top tier splits the queues more finely. A copy-colour pass
        /// shows up only in the level 2 row, even though the level 0 row also turns the opaque
        /// texture on.
        /// </summary>
        [Theory]
        [InlineData(5, false, "_drawObjectsPass01499 _drawObjectsPass15001999 _drawSkyboxPass _drawObjectsPass2K2499 _drawObjectsPass25005K _drawObjectsPass2K2499Layer2 _drawObjectsPass25005KLayer2")]
        [InlineData(2, true, "_drawObjectsPass01999 _drawSkyboxPass _drawObjectsPass2K2999 _copyColorPass _drawObjectsPass3K5K _drawObjectsPass2K5KLayer2")]
        [InlineData(0, true, "_drawObjectsPass01999 _drawSkyboxPass _drawObjectsPass2K5K _drawObjectsPass2K5KLayer2")]
        public void RendererEnqueuesTheQueueRangesOfItsTierForTheMainCamera(int qualityLevel, bool opaqueTexture, string drawPasses)
        {
            var camera = RenderingWorld.AddMainCamera();
            // The renderer is built after the quality level is set, so it picks up that tier's
            // pass layout.
            var renderer = RenderingWorld.UsePrinoNoPipeline(qualityLevel, opaqueTexture);
            var probe = new PassesProbe { Renderer = renderer };
            // The probe is registered here, so it runs inside the pre-render pass of the next
            // render.
            RenderingModel.AddPreFinalHandler(probe);
            try
            {
                UniversalRenderPipeline.RenderSingleCamera(new ScriptableRenderContext(), camera);
            }
            finally
            {
                // This runs even when rendering throws, so no stray handler or lowered quality
                // level leaks into later tests.
                RenderingModel.RemovePreFinalHandler(probe);
                QualitySettings.SetQualityLevel(TopQuality);
            }

            // The camera renders through an intermediate colour texture (HDR), so the final blit ends the queue.
            var expected = new[] { "_preRenderPass" }.Concat(drawPasses.Split(' ')).Append("_finalBlitPass");
            Assert.Same(camera, probe.Camera);
            // renderer.Get reads each private pass field by name, so the check compares pass
            // instances in order: the pre-render pass first, then the row's draws, then the final
            // blit.
            Assert.Equal(expected.Select(renderer.Get), probe.Passes);
            // This is why the probe copies the list while the frame is still rendering.
            Assert.Empty(renderer.ActivePasses);
        }

        /// <summary>
        /// Builds a unit-scale zone named after its kind and sets the layer mask of its child mesh
        /// renderer. The default mask is 1.
        /// </summary>
        private static CullingZoneHolder AddZone(CullingZoneKind kind, Vector3 position, uint renderingLayer = 1)
        {
            var holder = Scenes.CullingZone(null, kind.ToString(), position, Vector3.one, kind);
            RendererOf(holder).renderingLayerMask = renderingLayer;
            return holder;
        }

        /// <summary>
        /// includeInactive is true, so the renderer is found even when its object is inactive.
        /// </summary>
        private static Renderer RendererOf(CullingZoneHolder zone) => zone.GetComponentInChildren<MeshRenderer>(true);

        [Fact]
        public void CullingModuleFeedsItsZonesToTheOcclusionShaderAndSwitchesThemByTheReadBackStates()
        {
            Host.Frame();
            var camera = RenderingWorld.AddMainCamera();
            RenderingWorld.UsePrinoNoPipeline(TopQuality);
            CullingModule module = null;
            CullingZoneHolder blocker = null, box = null, occluded = null, toggle = null;
            // The module's private occlusion fields are set by reflection, the same way a scene
            // file would set them.
            Host.Build(() =>
            {
                module = World.Add<CullingModule>()
                    .Set("_shaderOcclusion", Shader.Find("Hidden/PrinoNo/Occlusion"))
                    .Set("_autoActivateOcclusion", true);
                // Zones are created in reverse of their expected sort order, at z 40, 30, 20 and
                // 10. The asserts then show that ordering follows kind, not creation. The toggle
                // sits on layer 2.
                toggle = AddZone(CullingZoneKind.RenderingLayerToggle, new Vector3(0, 0, 40), 2);
                occluded = AddZone(CullingZoneKind.CanBeBlocked, new Vector3(0, 0, 30));
                box = AddZone(CullingZoneKind.BlockerCanBeBlocked, new Vector3(0, 0, 20));
                blocker = AddZone(CullingZoneKind.Blocker, new Vector3(0, 0, 10));
            });
            // Centre (0,1,0) and half extents (1,1,2), turned 90° about y. Local +z maps to world
            // +x, and local +x maps to world -z.
            box._data._bounds = new Bounds(new Vector3(0, 1, 0), new Vector3(2, 2, 4));
            box._data._angles = new Vector3(0, 90, 0);

            UniversalRenderPipeline.RenderSingleCamera(new ScriptableRenderContext(), camera);

            // Sorted by kind: 1 blocker, then the 2 visibility zones, no transparent blocker, 1 toggle.
            var material = (Material)module.Get("_materialOcclusion");
            Assert.Equal(new Vector4(1, 3, 3, 2), material.GetVector(ShadersProperties.IdInstOffsets));
            // Four zones with eight corners each give 32 vertices.
            var vertices = new Vector3[32];
            ((GraphicsBuffer)module.Get("_verticesGpuBuffer")).GetData(vertices);
            // The box sorts right after the blocker, so its corners are 8 to 15. Its local corner
            // (1,2,2) rotates to (2,2,-1), and the zone position z 20 moves that to (2,2,19).
            Assert.True(Vector3.Distance(new Vector3(2, 2, 19), vertices[8 + 6]) < 1e-4f);
            // Nothing stamped the states yet, so both visibility zones read as occluded.
            Assert.True(RendererOf(blocker).enabled);
            Assert.False(RendererOf(box).enabled);
            Assert.False(RendererOf(occluded).enabled);
            // Before any states are read back, the toggle keeps the mask of 2 it was created with.
            Assert.Equal(2u, RendererOf(toggle).renderingLayerMask);

            // The GPU's part: the occlusion passes stamp the zones they saw with the request's frame.
            var frame = Time.frameCount;
            ((GraphicsBuffer)module.Get("_statesGpuBuffer")).SetData(new[] { frame, 0, frame, 0 });
            // The second render and the frame that follows let the module read the stamped states
            // back.
            UniversalRenderPipeline.RenderSingleCamera(new ScriptableRenderContext(), camera);
            Host.Frame();

            Assert.True(RendererOf(box).enabled);
            Assert.False(RendererOf(occluded).enabled);
            // After the read-back, the box shows, the occluded zone stays hidden and the toggle
            // moves to layer 1.
            Assert.Equal(1u, RendererOf(toggle).renderingLayerMask);

            // Turning off the zone's holder turns its renderer back on, so a disabled zone no
            // longer hides anything.
            occluded.enabled = false;
            Assert.True(RendererOf(occluded).enabled);
        }

        /// <summary>
        /// Wraps one renderer as a single LOD level entry.
        /// </summary>
        private static DistanceLodData.Renderers Lod(Renderer renderer) =>
            new DistanceLodData.Renderers { _renderers = { renderer } };

        [Fact]
        public void DistanceLodGroupShowsTheLevelOfTheCameraDistanceBand()
        {
            var camera = RenderingWorld.AddMainCamera();
            camera.transform.position = new Vector3(0, 0, 20);
            DistanceLodGroup group = null;
            Renderer near = null, far = null;
            Host.Build(() =>
            {
                group = World.Add<DistanceLodGroup>();
                near = World.Add<MeshRenderer>(group.gameObject);
                far = World.Add<MeshRenderer>(group.gameObject);
                // One distance of 10 makes two bands. Index 0 covers distances under 10 and index
                // 1 covers distances beyond it.
                var data = new DistanceLodData { _distances = new[] { 10f } };
                data._subgroups.Add(new DistanceLodData.Subgroup { _id = "head", _radius = 1f, _indexedRenderers = new[] { Lod(near), Lod(far) } });
                // Moved to z 12 by its override, the head is 7 from the camera: inside the first band.
                data._positionRadiusOverrides.Add(new DistanceLodData.PositionRadiusOverride { _id = "head", _offset = new Vector3(0, 0, 12) });
                group.SetData(data);
            });

            Host.Frames(2);
            Assert.False(near.forceRenderingOff);
            Assert.True(far.forceRenderingOff);

            // From z 40, the head at z 12 is 28 away, or 27 after its radius of 1. That is past
            // 10, so the far level shows.
            camera.transform.position = new Vector3(0, 0, 40);
            Host.Frame();
            Assert.True(near.forceRenderingOff);
            Assert.False(far.forceRenderingOff);

            // Forcing rendering off also hides the level that the distance chose.
            group.ChangeForceRenderingOff(true);
            Assert.True(far.forceRenderingOff);
        }
    }
}
