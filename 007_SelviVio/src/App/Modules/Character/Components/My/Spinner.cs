/*
 * Each frame, feeds spin input into the input module's clamped head or hand angles and turns the
 * character around its vertical axis. When a restore is requested, the angles move back by a step
 * scaled by frame time, the global restore speed and the per-axis restoring speed; otherwise the
 * raw spin delta is added.
 */
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.My
{
    public class Spinner : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _maxHeadSpin = new Vector2(75, 175);
        [SerializeField]
        private Vector2 _maxHandSpin = new Vector2(60, 60);
        [SerializeField]
        private Vector2 _restoringSpeed = Vector2.one * 60;
        [SerializeField]
        private UnityEngine.Transform _transformCharacter;

        private void Update()
        {
            UpdateBySpinDelta();
            UpdateCharacterRotation();
        }
        
        private void UpdateCharacterRotation()
        {
            if (InputModule.CanSpinCharacter)
            {
                // The base turn comes from angular speed; in head mode the stored horizontal spin
                // angle is added and then cleared, so it is applied only once.
                float characterAngle = InputModule.AngleSpeed * Time.deltaTime;
                
                if (InputModule.SpinMode == SpinMode.Head)
                {
                    characterAngle += InputModule.SpinAngles.y;
                    InputModule.ResetAngleY();
                }

                _transformCharacter.Rotate(0, characterAngle, 0);
            }
        }

        private void UpdateBySpinDelta()
        {
            if (InputModule.ToRestoreSpin)
            {
                ProcessByRestoring();
            }
            else
            {
                UpdateRotations(InputModule.DeltaSpin);
            }
        }

        private void ProcessByRestoring()
        {
            // Example: at 60 fps with a restore speed of 1 and the default 60 per axis, the
            // requested restore step is 1 per axis this frame.
            var restoreDelta = InputModule.GetRestoringDeltaAngles(Time.deltaTime * InputModule.RestoreSpinSpeed * _restoringSpeed);
            
            UpdateRotations(restoreDelta);
        }
  
        private void UpdateRotations(Vector2 deltaAngles)
        {
            var maxAngles = InputModule.SpinMode == SpinMode.Head ? _maxHeadSpin : _maxHandSpin;

            InputModule.AddAngles(deltaAngles, maxAngles);
        }
    }
}
