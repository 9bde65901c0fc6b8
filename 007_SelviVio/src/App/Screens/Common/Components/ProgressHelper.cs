/*
 * Spins a circular progress graphic without end. A DOTween tween drives the arc's fill angle from
 * 0 to 360 over the duration. Each step also moves the start angle to the same value. The tween
 * starts on enable, stops on disable, and restarts when the duration changes while enabled.
 */
using DG.Tweening;
using UnityEngine;
using PrinoNo.UILib.Components.Graphics;

namespace SelviVio.App.Screens.Common.Components
{
	public class ProgressHelper : MonoBehaviour
	{
		private const float CircleAngle = 360;
		private const int LoopCount = -1;

		[SerializeField]
		private BaseCircleGraphic _circleProgress;

		[SerializeField]
		private float _duration = 5;

		public void SetDuration(float duration)
		{
			_duration = duration;
			// A disabled component only stores the duration, and OnEnable picks it up later.
			if (enabled)
			{
				RestartTween();
			}
		}

		private void OnEnable()
		{
			RestartTween();
		}

		private void OnDisable()
		{
			_circleProgress.DOKill();
		}

		private void RestartTween()
		{
			// Resetting the fill before building the tween makes the getter read 0, so each
			// restarted loop runs from 0 to 360.
			_circleProgress.AngleFill = 0;
			_circleProgress.DOKill();
			DOTween
				.To(GetTweenValue, SetTweenValue, CircleAngle, _duration)
				.SetTarget(_circleProgress)
				.SetLoops(LoopCount, LoopType.Restart);
		}

		private float GetTweenValue()
		{
			return _circleProgress.AngleFill;
		}

		private void SetTweenValue(float x)
		{
			_circleProgress.AngleFill = x;
			_circleProgress.AngleStart = x;
		}
	}
}
