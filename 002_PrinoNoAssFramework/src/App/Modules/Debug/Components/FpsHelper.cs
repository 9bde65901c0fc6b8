/*
 * Shows frame-rate figures in a TextMeshPro text. A coroutine started on enable samples the frame
 * count over each measurement interval. It writes three values: the rate for that interval, the
 * average rate since the coroutine began, and Application.targetFrameRate.
 */
using System.Collections;
using TMPro;
using UnityEngine;


namespace PrinoNo.AssFramework.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/FpsHelper")]
    public class FpsHelper : MonoBehaviour
    {
        [SerializeField]
        private float _measurementInterval = 1.0f;

        [SerializeField]
        private string _textFormat = "fps: {0}/{1}/{2}";

        [SerializeField]
        private TMP_Text _textFps;


        private void OnEnable()
        {
            StartCoroutine(FpsCounterCoroutine());
        }


        private IEnumerator FpsCounterCoroutine()
        {
            var totalStartTime = Time.time;
            var totalStartFrameCount = Time.frameCount;

            while (true)
            {
                var startTime = Time.time;
                var startFrameCount = Time.frameCount;
                
                // Polls every frame until at least _measurementInterval seconds of Time.time have
                // passed.
                yield return new WaitWhile(() => Time.time < startTime + _measurementInterval);
                
                // Divides by the nominal interval, not the actual elapsed time. For example, with
                // an interval of 0.5 and 29 frames counted, this gives 58.
                var currentFps = Mathf.RoundToInt((Time.frameCount - startFrameCount) / _measurementInterval);

                var totalFpsSum = Time.frameCount - totalStartFrameCount;
                var totalTimeSum = Time.time - totalStartTime;
                // This is a running average from the coroutine's first sample. For example, 600
                // frames over 10.0 seconds gives 60.
                var totalFps = Mathf.RoundToInt(totalFpsSum / totalTimeSum);

                // In the format, {0} is the interval rate, {1} the running average and {2} the
                // target frame rate.
                _textFps.text = string.Format(_textFormat, currentFps, totalFps, Application.targetFrameRate);
            }
            
            // ReSharper disable once IteratorNeverReturns
        }
    }
}
