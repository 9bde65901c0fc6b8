/*
 * Copies what a camera renders into a readable texture and can save the latest copy as a PNG file.
 * A capture first sizes the camera's render texture when a positive size is given. When a canvas
 * is passed, the camera is limited to the UI layers and renders that canvas. After the optional
 * delay and one more frame, the render texture is copied into RecordedPhoto. The canvas and camera
 * are then switched off again, and only after that is the caller's callback run. Saving uses the
 * shared RecordedPhoto, so it expects a capture to have finished first, and it stores the file it
 * writes in LastSavedPath.
 */
using System;
using System.IO;
using SelviVio.Core.Constants;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Core.Modules.PhotoRecording
{
    public class PhotoRecordingModule : BaseMonoModule<PhotoRecordingModule>
    {
        /// <summary>
        /// Holds the latest capture only. A new capture destroys the previous texture before
        /// replacing it.
        /// </summary>
        public static Texture2D RecordedPhoto { get; private set; }
        /// <summary>
        /// Set just before the file is written, and overwritten by each save.
        /// </summary>
        public static string LastSavedPath { get; private set; }

        /// <summary>
        /// Passes a zero size, so the camera's existing render texture is kept as it is, and passes
        /// no canvas, so the culling mask becomes every layer. There is no delay.
        /// </summary>
        public static void RecordPhoto(Camera cameraToRecord, Action onRecorded) 
            => RecordPhotoInternal(cameraToRecord, null, Vector2Int.zero, onRecorded, 0f);
        
        public static void RecordPhoto(Camera cameraToRecord, Canvas canvasToRecord, Vector2Int textureSize, Action onRecorded, float delay = 0f) 
            => RecordPhotoInternal(cameraToRecord, canvasToRecord, textureSize, onRecorded, delay);

        public static void SaveRecordedPhoto() 
            => SaveRecordedPhotoInternal(Paths.SelviVioPhotoPath);
        
        public static void SaveRecordedPhoto(string path) 
            => SaveRecordedPhotoInternal(path);
        
        /// <summary>
        /// Order matters here. The render texture and culling mask must be set before the copy is
        /// scheduled. The canvas is hidden inside the completion callback, after the copy has been
        /// taken, so the UI is still present in the captured frame.
        /// </summary>
        private static void RecordPhotoInternal(Camera cameraToRecord, Canvas canvas, Vector2Int textureSize, Action onRecorded, float delay)
        {
            PrepareTargetTexture(cameraToRecord, textureSize);
            
            PrepareCanvasAndCamera(canvas, cameraToRecord);

            RecordPhotoInternal(cameraToRecord, () =>
            {
                FinishCanvasAndCamera(canvas, cameraToRecord);
                onRecorded();
            }, delay);
        }

        /// <summary>
        /// A size with any component of zero or less leaves the camera alone. With 1920x1080
        /// requested and a 1280x720 texture in place, the old texture is destroyed and a new
        /// 1920x1080 one with a 32-bit depth buffer is created. A matching size reuses the existing
        /// texture.
        /// </summary>
        private static void PrepareTargetTexture(Camera camera, Vector2Int textureSize)
        {
            if (textureSize.x > 0 && textureSize.y > 0)
            {
                if (camera.targetTexture != null)
                {   
                    if (camera.targetTexture.width != textureSize.x || camera.targetTexture.height != textureSize.y)
                    {
                        UnityEngine.Object.Destroy(camera.targetTexture);
                        // Clearing the reference makes the check below create the replacement
                        // texture.
                        camera.targetTexture = null;
                    }
                }

                if (camera.targetTexture == null)
                {
                    camera.targetTexture = new RenderTexture(textureSize.x, textureSize.y, 32);
                }
            }
        }
        
        /// <summary>
        /// With a canvas, the camera renders only the UI layer mask and becomes the canvas's world
        /// camera, and both are switched on. Without a canvas, -1 enables every culling layer.
        /// </summary>
        private static void PrepareCanvasAndCamera(Canvas canvas, Camera camera)
        {
            if (canvas != null)
            {
                camera.cullingMask = (int)Layers.UiMask;
                canvas.worldCamera = camera;
                
                canvas.gameObject.SetActive(true);
                camera.enabled = true;
            }
            else
            {
                camera.cullingMask = -1;
            }
        }

        /// <summary>
        /// The copy runs on the next frame after the delay has elapsed, not inside the delay
        /// callback itself. Both waits run as coroutines on the module instance.
        /// </summary>
        private static void RecordPhotoInternal(Camera cameraToRecord, Action onRecorded, float delay)
        {
            CoroutinesUtil.CallAfter(delay, Instance, () =>
            {
                CoroutinesUtil.CallNextFrame(Instance, () =>
                {
                    if (RecordedPhoto != null)
                        UnityEngine.Object.Destroy(RecordedPhoto);
                    // Reads the camera's current render texture, so the texture set up by
                    // PrepareTargetTexture is the one copied.
                    RecordedPhoto = TexturesUtil.Copy(cameraToRecord.targetTexture, TextureFormat.RGBA32, false);
                    onRecorded();
                });
            });
        }
        
        /// <summary>
        /// Only the canvas case is undone. The culling mask set by PrepareCanvasAndCamera stays as
        /// it was changed.
        /// </summary>
        private static void FinishCanvasAndCamera(Canvas canvas, Camera camera)
        {
            if (canvas != null)
            {
                canvas.gameObject.SetActive(false);
                camera.enabled = false;
            }
        }
        
        /// <summary>
        /// The file name is the current DateTime tick count plus ".png". The directory is created
        /// if needed before the bytes are written.
        /// </summary>
        private static void SaveRecordedPhotoInternal(string basePath)
        {
            var photoBytes = RecordedPhoto.EncodeToPNG();
            var fileName = DateTime.Now.Ticks + ".png";
            LastSavedPath = Path.Combine(basePath, fileName);
            PathsUtil.CreateDirectoryIfNotExist(basePath);
            File.WriteAllBytes(LastSavedPath, photoBytes);
        }
    }
}
