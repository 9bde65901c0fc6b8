/*
 * Shows a pooled hint object at the trigger's last point while that trigger is processed. Each
 * process callback creates the hint once _delay seconds have passed since TriggerData.LastTime,
 * then places, turns and pulses it. A false state or disabling the component returns the hint to
 * the pool.
 */
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Patterns.Pool;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;

namespace SelviVio.Core.Systems.Triggering.Components
{
    public class TriggerHint : MonoBehaviour
    {
        [SerializeField] private TriggerHolder _holder = null;

        [SerializeField] private GameObject _prefab = null;

        [SerializeField] private ViewMode _viewMode = ViewMode.NearFrustum;

        [SerializeField] private float _delay = 0.1f;

        [SerializeField] private Vector3 _maxScale = Vector3.one * 1.25f;

        [SerializeField] private Vector3 _minScale = Vector3.one;

        [SerializeField] private float _offset = 0.1f;

        [SerializeField] private float _tweenSpeed = 1f;

        private GameObject _instance = null;

        private Transform _instanceTransform = null;

        private TriggerData TriggerData => _holder._data;

        private bool IsFacingUp => _viewMode == ViewMode.FacingUp;

        private void OnEnable()
        {
            TriggeringSystem.AddStateHandler(TriggerData, HandleState);
            TriggeringSystem.AddProcessHandler(TriggerData, HandleProcess);
        }

        private void OnDisable()
        {
            TriggeringSystem.RemoveStateHandler(TriggerData, HandleState);
            TriggeringSystem.RemoveProcessHandler(TriggerData, HandleProcess);
            // Returns a live hint to the pool so it does not stay visible once callbacks stop.
            HideIfActive();
        }

        private void HandleState()
        {
            // Only a false state hides the hint; showing is left to the process callbacks.
            if (TriggerData.LastState == false)
                HideIfActive();
        }

        private void HandleProcess()
        {
            // Showing comes first so a newly created hint is positioned in this same call.
            ShowIfNeed();
            UpdateViewIfActive();
        }

        private void HideIfActive()
        {
            if (_instance != null)
            {
                PrefabsPool.Deactivate(_instance, _prefab);
                // _instanceTransform stays stale here but is only read while _instance is set.
                _instance = null;
            }
        }

        private void ShowIfNeed()
        {
            // Example: LastTime 5.0 and _delay 0.1 give the first hint on a process call at
            // Time.time 5.1 or later; an existing instance is never replaced.
            if (_instance == null && Time.time >= TriggerData.LastTime + _delay)
            {
                _instance = PrefabsPool.CreateOrActivate(_prefab);
                _instanceTransform = _instance.transform;
            }
        }

        private void UpdateViewIfActive()
        {
            if (_instance != null)
            {
                var cameraData = CamerasModule.GetCameraData(CameraKind.Main);
                var cam = cameraData._camera;
                var hintPosition = GetHintPosition(cam);
                var hintDirection = cameraData._transform.position - hintPosition;
                // FacingUp lays the hint flat, forward along world up and its top pointing away
                // from the camera; NearFrustum points forward at the camera with world up.
                var hintForward = IsFacingUp ? Vector3.up : hintDirection;
                var hintUpwards = IsFacingUp ? -hintDirection : Vector3.up;
                var hintRotation = Quaternion.LookRotation(hintForward, hintUpwards);
                // With _tweenSpeed 1 at Time.time 1.5 this is 0.5, so the default scale is 1.125
                // on each axis.
                var tweenValue = Mathf.PingPong(Time.time * _tweenSpeed, 1f);

                _instanceTransform.SetPositionAndRotation(hintPosition, hintRotation);
                _instanceTransform.localScale = Vector3.Lerp(_minScale, _maxScale, tweenValue);
            }
        }

        private Vector3 GetHintPosition(Camera cam)
        {
            // Hovers the hint _offset world units above the last point.
            if (IsFacingUp)
                return TriggerData.LastPoint + Vector3.up * _offset;

            // Keeps the point's viewport x and y at depth _offset past the near clip plane, so the
            // hint covers the same screen spot just in front of the camera.
            var clipPosition = cam.WorldToViewportPoint(TriggerData.LastPoint);
            var nearClipPlane = cam.nearClipPlane;

            return cam.ViewportToWorldPoint(new Vector3(clipPosition.x, clipPosition.y, nearClipPlane + _offset));
        }

        private enum ViewMode
        {
            NearFrustum,
            FacingUp
        }
    }
}
