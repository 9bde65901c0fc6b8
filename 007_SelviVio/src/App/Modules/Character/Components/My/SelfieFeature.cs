/*
 * Runs a selfie mode that renders the local character's camera into a render texture sized for the
 * device orientation. Enabling switches input to hand spin mode, resets angles, puts the camera
 * module in selfie mode and builds the texture. Disabling undoes these steps and destroys the
 * texture. Each device orientation change destroys the old texture, creates a new one, renders
 * once and raises OnRenderTextureChanged so consumers can rebind. Camera orientation is only
 * stored here.
 */
using System;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SelviVio.App.Modules.Character.Components.My
{
    public class SelfieFeature : BaseFeature, SelfieFeature.IManager
    {
        public enum DeviceOrientation
        {
            Portrait,
            Landscape
        }
        
        public enum CameraOrientation 
        {
            Front,
            Back
        }

        /// <summary>
        /// The class implements these methods explicitly, so Change can be called only through an
        /// IManager reference.
        /// </summary>
        public interface IManager
        {
            event Action<Texture> OnRenderTextureChanged;
            
            DeviceOrientation CurrentDeviceOrientation { get; }
            CameraOrientation CurrentCameraOrientation { get; }
            RenderTexture RenderTexture { get; }
            Camera Camera { get; }

            void Change(DeviceOrientation deviceOrientation);
            void Change(CameraOrientation cameraOrientation);
        }

        private static readonly Vector2Int FullHd = new Vector2Int(1920, 1080);
        private static readonly Vector2Int Hd = new Vector2Int(1280, 720);
        
        public event Action<Texture> OnRenderTextureChanged = (Texture texture) => {};
        
        public DeviceOrientation CurrentDeviceOrientation { get; private set; }
        public CameraOrientation CurrentCameraOrientation { get; private set; }
        public RenderTexture RenderTexture { get; private set; }
        public Camera Camera { get; private set; }

        /// <summary>
        /// Picks 1280x720 when the screen is shorter than 1080 pixels and 1920x1080 otherwise; for
        /// example, a 900-pixel-high screen gets 1280x720.
        /// </summary>
        private static Vector2Int Resolution
        {
            get
            {
                if (UnityEngine.Screen.height < FullHd.y)
                {
                    return Hd;
                }

                return FullHd;
            }
        }
        
        private bool IsPortrait => CurrentDeviceOrientation == DeviceOrientation.Portrait;

        /// <summary>
        /// Rebuilds the render texture even when the orientation is unchanged.
        /// </summary>
        void SelfieFeature.IManager.Change(DeviceOrientation deviceOrientation)
        {
            Apply(deviceOrientation);
        }

        void SelfieFeature.IManager.Change(CameraOrientation cameraOrientation)
        {
            CurrentCameraOrientation = cameraOrientation;
        }

        private void OnEnable()
        {
            // The camera must be fetched before Apply, because SetUpCameraRendering assigns its
            // target texture.
            Camera = CamerasModule.GetCameraData(CameraKind.My)._camera;
            
            InputModule.PushToSpinModeList(gameObject, SpinMode.Hand);
            InputModule.ResetAngles();
            
            CamerasModule.ChangeCurrentMode(CameraMode.Selfie);
            // Reuses the orientation from the previous enable, or Portrait, the enum's default, on
            // the first enable.
            Apply(CurrentDeviceOrientation);
        }
        
        private void OnDisable()
        {
            InputModule.PopFromSpinModeList(gameObject);
            InputModule.ResetAngles();
            
            CamerasModule.ChangeCurrentModeToDefault();
            
            CleanUp();
        }

        private void Apply(DeviceOrientation deviceOrientation)
        {
            CurrentDeviceOrientation = deviceOrientation;
            
            UpdateCameraRendering();
        }
        
        private void UpdateCameraRendering()
        {
            CleanUp();
            SetUpCameraRendering();
        }
        
        private void CleanUp()
        {
            if (RenderTexture != null)
            {
                Object.Destroy(RenderTexture);
                // Detaches the camera so it no longer targets the destroyed texture.
                Camera.targetTexture = null;
                
                RenderTexture = null;
            }
        }

        private void SetUpCameraRendering()
        {
            // Portrait swaps the axes, so with 1280x720 a portrait texture is 720 wide and 1280
            // high; 24 is the depth buffer bit count.
            int width = IsPortrait ? Resolution.y : Resolution.x;
            int height = IsPortrait ? Resolution.x : Resolution.y;
            
            RenderTexture = new RenderTexture(width, height, 24);
            Camera.targetTexture = RenderTexture;
            
            // Renders once right away so the new texture has content before listeners receive it.
            Camera.Render();
            OnRenderTextureChanged(RenderTexture);
        }
    }
}
