/*
 * Pushes this component's lighting setup into the global render settings each time it is enabled:
 * the sun light, a custom reflection cubemap, the main camera's clear flags and the skybox. The
 * skybox branch also sets ambient intensity, refreshes environment lighting and can ask
 * EnvironmentModule to bake the new skybox into the reflection.
 */
using UnityEngine;
using UnityEngine.Rendering;
using PrinoNo.AssFramework.App.Modules.Cameras;

namespace PrinoNo.RenderingLib.Modules.Environment.Components
{
	public class EnvironmentHelper : MonoBehaviour
	{
		[SerializeField] private Light _lightSun;
		[SerializeField] private float _ambientIntensity = 1;
		[SerializeField] private Material _materialSkybox;
		[SerializeField] private bool _useSkyboxForReflection;
		[SerializeField] private bool _toOverrideClearFlags = true;
		[SerializeField] private CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
		[SerializeField] private Cubemap _customReflection;
		[SerializeField] private float _reflectionIntensity = 1;

		private void OnEnable()
		{
			ApplyEnvironment();
		}

		private void ApplyEnvironment()
		{
			if (_lightSun != null)
			{
				RenderSettings.sun = _lightSun;
			}

			// A custom reflection set here may later be replaced by the baked cubemap when the
			// skybox step below starts a bake.
			if (_customReflection != null)
			{
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
				RenderSettings.customReflection = _customReflection;
				RenderSettings.reflectionIntensity = _reflectionIntensity;
			}

			if (_toOverrideClearFlags)
			{
				if (CamerasModule.TryGetMainCamera(out var camera))
				{
					camera.clearFlags = _clearFlags;
				}
			}

			// This branch runs only when the skybox material actually changes, so re-enabling with
			// the same skybox leaves ambient intensity untouched.
			if (_materialSkybox != null && RenderSettings.skybox != _materialSkybox)
			{
				RenderSettings.skybox = _materialSkybox;
				RenderSettings.ambientIntensity = _ambientIntensity;
				DynamicGI.UpdateEnvironment();
				
				if (_useSkyboxForReflection)
				{
					EnvironmentModule.BakeSkyboxToReflection();
				}
			}
		}
	}
}
