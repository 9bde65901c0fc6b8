/*
 * On start, points the canvas's world camera at the camera registered for the chosen kind.
 */
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.Core.Components.Helpers
{
    public class CanvasCameraInitHelper : MonoBehaviour
    {
        [SerializeField]
        private CameraKind _cameraKind;
        [SerializeField] 
        private Canvas _canvas;

        private void Start()
        {
            // When no canvas is assigned, falls back to the first Canvas on this object or its
            // children.
            _canvas = _canvas ? _canvas : GetComponentInChildren<Canvas>();
            _canvas.worldCamera = CamerasModule.GetCameraData(_cameraKind)._camera;
        }
    }
}
