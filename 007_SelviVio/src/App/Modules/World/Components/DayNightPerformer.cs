/*
 * Drives a scene's day-night cycle from a server-shared clock. Each frame it works out the hour
 * and turns the day and night lights to match it. Once the hour has moved by at least 0.01, it
 * reapplies the lighting. The clock values come from WeatherData, which is loaded in Awake and
 * replaced whenever the shared model raises a new record. A switch between night and day flips
 * which light, sun and object set is active. Inside the one-hour windows at 8 and 20, the day
 * light, ambient, reflection and skybox fade between their night and day values.
 */
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Server;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.RenderingLib.Modules.Environment;

namespace SelviVio.App.Modules.World.Components
{
    public class DayNightPerformer : MonoBehaviour
    {
        /// <summary>
        /// When _toUpdateHourByTime is false nothing overwrites this value, so the inspector value
        /// drives the cycle.
        /// </summary>
        [Range(0f, 24f)]
        [SerializeField]
        private float _hour = 12f;
        [SerializeField]
        private Cubemap _customReflection;
        [SerializeField]
        private Light _lightDay;
        [SerializeField]
        private Light _lightNight;
        [SerializeField]
        private float _ambientIntensityDay = 1f;
        [SerializeField]
        private float _ambientIntensityNight = 1f;
        [SerializeField]
        private Material _materialSkyDay;
        [SerializeField]
        private Material _materialSkyNight;
        [SerializeField]
        private List<GameObject> _gameObjectsDay = new List<GameObject>();
        [SerializeField]
        private List<GameObject> _gameObjectsNight = new List<GameObject>();
        [SerializeField]
        private float _reflectionIntensityDay = 1f;
        [SerializeField]
        private float _reflectionIntensityNight = 1f;
        [SerializeField]
        private bool _toUpdateHourByTime = true;
        [SerializeField]
        private bool _useSkyboxForReflection = true;

        /// <summary>
        /// Not serialized, so Awake fills it from the day light's starting intensity; it is the
        /// full-day value that the fade scales.
        /// </summary>
        private float _intensityDay;

        private const float UpHour = 8f;
        private const float DownHour = 20f;
        private const float Transition = 1f;

        /// <summary>
        /// 0.01 hours is 36 seconds of clock time; smaller hour changes skip the lighting work.
        /// </summary>
        private const float ApplyTickInHours = 0.01f;
        private const float Hours24 = 24f;
        private const float SecondsInHour = 3600f;

        private WeatherData _weather = new WeatherData();
        private Material _materialSkybox;
        private Transform _transformLightDay;
        private Transform _transformLightNight;
        private bool _lastIsNightTime;
        /// <summary>
        /// MaxValue makes the first throttle check pass and lies outside both fade windows.
        /// </summary>
        private float _lastHour = float.MaxValue;

        private void Awake()
        {
            _intensityDay = _intensityDay > 0 ? _intensityDay : _lightDay.intensity;

            _transformLightDay = _lightDay.transform;
            _transformLightNight = _lightNight.transform;

            // A copy, so the Lerp in ApplyTransition changes this instance and not the day sky
            // asset.
            _materialSkybox = new Material(_materialSkyDay);

            _weather = SharedModel.GetOrInitServer<WeatherData>(_weather.DataId);
            // Each later shared update swaps in a new record, so the next UpdateHour uses its
            // start hour, speed and server time.
            SharedModel.DataEvents.AddHandler<WeatherData>(data => _weather = data);
        }

        private void OnEnable()
        {
            Activate();
        }

        private void Update()
        {
            UpdateHourIfNeed();
            ChangeAngles();
            ApplyHourIfNeed();
        }

        private void Activate()
        {
            if (CamerasModule.TryGetMainCamera(out var mainCamera))
            {
                mainCamera.clearFlags = CameraClearFlags.Skybox;
            }

            // ApplyTransition lerps whatever RenderSettings.skybox holds, so it must be this copy
            // before the first ApplyHour.
            RenderSettings.skybox = _materialSkybox;

            UpdateHour();
            // Forced so the lights, sun and object sets match the hour on enable even when the
            // night state equals the remembered one.
            ApplyHour(true);
        }

        private void UpdateHourIfNeed()
        {
            if (_toUpdateHourByTime)
            {
                UpdateHour();
            }
        }

        private void UpdateHour()
        {
            float seconds = ServerService.GetDeltaFromServerTime(_weather.ServerTime);
            float deltaHour = seconds / SecondsInHour;

            // Example: StartHour 10, Speed 2 and 5400 seconds elapsed give 10 + 1.5 × 2 = 13; a
            // result of 30 wraps to 6.
            _hour = (_weather.StartHour + deltaHour * _weather.Speed) % Hours24;
        }
        
        private void ApplyHourIfNeed()
        {
            if (Mathf.Abs(_lastHour - _hour) >= ApplyTickInHours)
            {
                ApplyHour();
            }
        }

        private void ApplyHour(bool forceDayNightChange = false)
        {
            // An hour that leaves a fade window snaps to full day or night even without a flip.
            ChangeNightTimeStateIfNeed(forceDayNightChange || IsTransitionTime(_lastHour));
            // Runs after the state change so a fade value overrides the full 0 or 1 that a flip
            // has just applied.
            ApplyTransitionIfNeed();
            // Stored with this application so the throttle measures from it.
            _lastHour = _hour;
        }

        private void ChangeAngles()
        {
            // 15 degrees per hour with hour 8 as zero: hour 14 gives 90 and hour 20 gives 180,
            // while the night light stays opposite.
            float angle1 = (_hour - UpHour) * 360 / Hours24;
            float angle2 = 180 + angle1;

            _transformLightDay.localEulerAngles = angle1 * Vector3.right;
            _transformLightNight.localEulerAngles = angle2 * Vector3.right;
        }

        private void ApplyTransitionIfNeed()
        {
            if (IsTransitionTime(_hour))
            {
                ApplyTransition();
            }
        }

        private void ApplyTransition()
        {
            ApplyTransition(GetTransitionDayFactor(_hour));
        }

        private void ApplyTransition(float dayFactor)
        {
            _lightDay.intensity = _intensityDay * dayFactor;
            RenderSettings.ambientIntensity = Mathf.Lerp(_ambientIntensityNight, _ambientIntensityDay, dayFactor);
            RenderSettings.reflectionIntensity = Mathf.Lerp(_reflectionIntensityNight, _reflectionIntensityDay, dayFactor);

            RenderSettings.skybox.Lerp(_materialSkyNight, _materialSkyDay, dayFactor);

            DynamicGI.UpdateEnvironment();

            if (_useSkyboxForReflection)
            {
                EnvironmentModule.BakeSkyboxToReflection();
            }
            else if (_customReflection != null)
            {
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                RenderSettings.customReflection = _customReflection;
            }
        }

        private void ChangeNightTimeStateIfNeed(bool forceChange)
        {
            bool isNightTime = IsNightTime(_hour);

            if (isNightTime != _lastIsNightTime || forceChange)
            {
                ChangeNightTimeState(isNightTime);
            }
        }

        private void ChangeNightTimeState(bool isNightTime)
        {
            _lightDay.enabled = !isNightTime;
            _lightNight.enabled = isNightTime;

            _lastIsNightTime = isNightTime;

            RenderSettings.sun = isNightTime ? _lightNight : _lightDay;

            _lightDay.gameObject.ChangeStateIfNeed(!isNightTime);
            _lightNight.gameObject.ChangeStateIfNeed(isNightTime);

            _gameObjectsDay.SetState(!isNightTime);
            _gameObjectsNight.SetState(isNightTime);

            // Puts ambient, reflection, skybox and day light at the full night (0) or day (1)
            // values.
            ApplyTransition(isNightTime ? 0 : 1);
        }

        private static bool IsNightTime(float hour)
        {
            // Hours 8 and 20 themselves count as day.
            return hour < UpHour || hour > DownHour;
        }

        private static bool IsTransitionTime(float hour)
        {
            // The closed windows are [8, 9] and [19, 20].
            return hour is >= UpHour and <= UpHour + Transition or >= DownHour - Transition and <= DownHour;
        }

        private static float GetTransitionDayFactor(float hour)
        {
            // Rises from 0 to 1 across the morning window and falls from 1 to 0 across the evening
            // one: 8.5 gives 0.5 and 19.25 gives 0.75.
            return (hour <= UpHour + Transition ? hour - UpHour : DownHour - hour) / Transition;
        }
    }
}
