/*
 * Serializable record pairing a camera kind with its Camera and the Transform that poses are
 * written to.
 */
using System;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;

namespace PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders
{
    [Serializable]
    public class CameraData
    {
        public CameraKind _cameraKind;
        public Camera _camera;
        public Transform _transform;
    }
}
