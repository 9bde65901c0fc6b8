/*
 * When its conditions are respected, anchors the camera to _transformCameraReference with an
 * offset limit of _maxEyeOffset (by default 5 right and 2 up), switches the camera to Eye mode and
 * registers the Eye blocker against character spinning in the input module.
 */
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class EyeEntity : BaseConditionsHandler
    {
        [SerializeField] private Transform _transformCameraReference;
        [SerializeField] private Vector2 _maxEyeOffset = Vector2.right * 5 + Vector2.up * 2;

        protected override void HandleConditionsRespected()
        {
            CamerasModule.ChangeExtraAnchor(_transformCameraReference, _maxEyeOffset);
            CamerasModule.ChangeCurrentMode(CameraMode.Eye);
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
        }
    }
}
