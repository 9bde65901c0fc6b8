using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Pipeline.Components.Renderers;
using SelviVio.Player;
using UnityEngine;

namespace SelviVio.Tests.Rendering
{
    /// <summary>
    /// The player's quality settings and the game scene's main camera, for the rendering tests.
    /// </summary>
    public static class RenderingWorld
    {
        public static Camera AddMainCamera()
        {
            Camera camera = null;
            Host.Build(() => camera = Scenes.GameCamera(null, CameraKind.Main));
            return camera;
        }

        /// <summary>Builds the renderer at the given quality level, as the pipeline does on first use.</summary>
        public static PrinoNoRenderer UsePrinoNoPipeline(int qualityLevel, bool opaqueTexture = false)
        {
            QualitySettings.SetQualityLevel(qualityLevel);
            var asset = Scenes.RenderPipeline();
            asset.supportsCameraOpaqueTexture = opaqueTexture;
            return (PrinoNoRenderer)asset.scriptableRenderer;
        }
    }
}
