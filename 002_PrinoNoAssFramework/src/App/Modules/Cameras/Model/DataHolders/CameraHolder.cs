/*
 * Registers the inherited _data with CamerasModule while this component is enabled and unregisters
 * it when disabled, so only enabled cameras are processed.
 */
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders
{
    [RequireComponent(typeof(Camera))]
    [DisallowMultipleComponent]
    public class CameraHolder : DataHolder<CameraData>
    {
        private void OnEnable()
        {
            CamerasModule.RegisterCamera(_data);
        }

        private void OnDisable()
        {
            CamerasModule.UnregisterCamera(_data);
        }
    }
}
