/*
 * Contract for video playback: play a URL, looping or not, then stop, pause, seek, set the volume,
 * or apply the output to a material.
 */
using System;
using UnityEngine;

namespace SelviVio.App.Modules.World.Model.VideoPlayer
{
	public interface IVideoPlayer
	{
		event Action OnVideoStarted;

		float CurrentVideoDuration { get; }

		void Play(string url, bool loop);

		void Stop();

		void Pause();

		void SetTimeMs(float time);

		void SetVolume(float volume);

		void ApplyToMaterial(Material material);
	}
}
