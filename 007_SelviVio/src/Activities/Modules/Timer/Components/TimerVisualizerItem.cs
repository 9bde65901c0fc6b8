/*
 * Shows a countdown for a running timer activity. On enable, it clears both texts, applies the
 * configured running caption if one is set, and starts a coroutine. Every half second of real
 * time, the coroutine recomputes the remaining seconds from the activity's elapsed time and
 * displays them.
 */
using System.Collections;
using SelviVio.Activities.Components;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Timer.Model.Data;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Timer.Components
{
    public class TimerVisualizerItem : BaseActivityComponent<TimerSettingsData>
    {
        private const float TimerIntervalInSeconds = .5f;
        
        [SerializeField] private TMP_Text _textTime;
        [SerializeField] private TextProLocalizer _textRunningCaption;
        
        //__________________________________________________________________________________________
        private void OnEnable()
        {
            ResetTexts();
            UpdateRunningCaption();
            StartTimerTick();
        }

        //__________________________________________________________________________________________
        private void ResetTexts()
        {
            _textRunningCaption.ResetText();
            _textTime.text = string.Empty;
        }

        private void UpdateRunningCaption()
        {
            // An empty caption leaves the localizer on its reset text instead of switching it to
            // an empty id.
            if (!string.IsNullOrEmpty(Settings.TimerRunningCaption))
            {
                _textRunningCaption.ChangeId(Settings.TimerRunningCaption);
            }
        }

        private void StartTimerTick()
        {
            StartCoroutine(TimerTickCoroutine());
        }

        private IEnumerator TimerTickCoroutine()
        {
            // The loop has no exit. Unity stops the coroutine when the game object is deactivated,
            // and each OnEnable starts a fresh one.
            while (true)
            {
                var timeFromStart = (int)ActivitiesUtil.GetTimeFromStart(ActivityId);
                // Elapsed time is truncated to whole seconds and the result is clamped at zero.
                // For example, duration 90 with 30.7 elapsed gives 90 - 30 = 60, and an overrun
                // gives 0 instead of a negative value.
                var time = Mathf.Max(0, Settings.ActiveDurationInSeconds - timeFromStart);
                _textTime.text = StringUtil.GetTimeMmSs(time);
                // A realtime wait keeps the countdown ticking when Time.timeScale is paused or
                // scaled.
                yield return new WaitForSecondsRealtime(TimerIntervalInSeconds);
            }
        }
    }
}
