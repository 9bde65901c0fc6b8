/*
 * Bakes the current skybox into a cubemap and makes it the scene's default reflection at runtime.
 * A single probe is created on first use and kept across scene loads, together with one cubemap
 * sized to the probe's resolution, and both are held in static fields. Each bake request stops any
 * bake coroutine still running on the module instance and starts a new one. That coroutine renders
 * the probe, waits until rendering is finished and copies the result into the cubemap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.RenderingLib.Modules.Environment
{
	public class EnvironmentModule : BaseMonoModule<EnvironmentModule>
	{
		private const int DefaultReflectionResolution = 128;

		private static ReflectionProbe _reflectionProbe;
		private static Coroutine       _coroutine;
		private static Cubemap         _reflection;

		public static void BakeSkyboxToReflection()
		{
			// No coroutine can run outside play mode, so the engine's own skybox reflection mode
			// is used instead.
			if (!Application.isPlaying)
			{
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
				return;
			}
			
			if (_reflectionProbe == null)
			{
				InitReflectionProbe();
			}

			if (_reflection == null)
			{
				// HDR probes get a half-float format so that values above 1 survive the copy.
				var format = _reflectionProbe.hdr ? TextureFormat.RGBAHalf : TextureFormat.RGBA32;
				_reflection = new Cubemap(_reflectionProbe.resolution, format, true);
			}

			// Stopping the previous bake keeps two coroutines from rendering the same probe and
			// writing the same cubemap.
			CoroutinesUtil.StopIfNotNull(ref _coroutine, Instance);

			_coroutine = Instance.StartCoroutine(ReflectionProbeCoroutine());
		}

		private static void InitReflectionProbe()
		{
			_reflectionProbe = new GameObject("ReflectionProbe").AddComponent<ReflectionProbe>();
			_reflectionProbe.enabled = false;
			// A culling mask of 0 renders no scene objects, so the probe captures only the skybox
			// it clears to.
			_reflectionProbe.cullingMask = 0;
			_reflectionProbe.resolution = DefaultReflectionResolution;
			_reflectionProbe.clearFlags = ReflectionProbeClearFlags.Skybox;
			_reflectionProbe.mode = ReflectionProbeMode.Realtime;
			_reflectionProbe.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
			_reflectionProbe.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;

			Object.DontDestroyOnLoad(_reflectionProbe.gameObject);
		}

		private static IEnumerator ReflectionProbeCoroutine()
		{
			_reflectionProbe.enabled = true;
			var renderId = _reflectionProbe.RenderProbe();
			yield return new WaitUntil(() => _reflectionProbe.IsFinishedRendering(renderId));
			// If the platform cannot copy render textures into textures, the reflection settings
			// are left as they were.
			if ((SystemInfo.copyTextureSupport & CopyTextureSupport.RTToTexture) != 0)
			{
				Graphics.CopyTexture(_reflectionProbe.texture, _reflection);
				RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
				RenderSettings.customReflection = _reflection;
			}
			_reflectionProbe.enabled = false;
		}
	}
}
