using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Pipeline.Components.Renderers;
using UnityEngine;
using UniversalRenderPipelineAsset = UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset;

namespace SelviVio.Tests.Rendering
{
    /// <summary>
    /// Plays the project settings' and the scene's part for the rendering tests: the pipeline asset
    /// that uses PrinoNoRenderer, and a main camera registered as the scene's CameraHolder does.
    /// </summary>
    public static class RenderingWorld
    {
        public static Camera AddMainCamera()
        {
            Camera camera = null;
            Host.Build(() =>
            {
                camera = World.Add<Camera>();
                camera.gameObject.AddComponent<CameraHolder>()._data =
                    new CameraData { _cameraKind = CameraKind.Main, _camera = camera, _transform = camera.transform };
            });
            return camera;
        }

        /// <summary>Builds the renderer at the given quality level, as the pipeline does on first use.</summary>
        public static PrinoNoRenderer UsePrinoNoPipeline(int qualityLevel, bool opaqueTexture = false)
        {
            QualitySettings.SetQualityLevel(qualityLevel);
            var data = ScriptableObject.CreateInstance<PrinoNoRendererData>();
            data._blitShader = Shader.Find("Hidden/PrinoNo/Blit");
            data._blurShader = Shader.Find("Hidden/PrinoNo/Blur");
            var asset = UniversalRenderPipelineAsset.Create(data);
            asset.supportsCameraOpaqueTexture = opaqueTexture;
            QualitySettings.renderPipeline = asset;
            return (PrinoNoRenderer)asset.scriptableRenderer;
        }
    }
}
