/*
 * Admin settings panel for a timer activity. It copies the received TimerSettingsData into four
 * input fields. On send, it reads the fields back into that same Data object and posts it with
 * CommunicationSystem.SendServerActivity.
 */
using SelviVio.Activities.Modules.Timer.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using TMPro;
using UnityEngine;

namespace SelviVio.Activities.Modules.Timer.Components
{
    public class TimerSettingsItem : BaseSettingsItem<TimerSettingsData>
    {
        [SerializeField] private TMP_InputField _inputFieldStartTimeCaption;
        [SerializeField] private TMP_InputField _inputFieldEndTimeCaption;
        [SerializeField] private TMP_InputField _inputFieldRunningCaption;
        [SerializeField] private TMP_InputField _inputFieldActiveDurationInSeconds;

        //__________________________________________________________________________________________
        protected override void Send(System.Action onSuccess)
        {
            // int.Parse throws on empty or non-numeric text, which ends Send before anything is
            // posted, so onSuccess is not called.
            Data.ActiveDurationInSeconds = int.Parse(_inputFieldActiveDurationInSeconds.text);
            Data.OptionalStartCaption = _inputFieldStartTimeCaption.text;
            Data.OptionalEndCaption = _inputFieldEndTimeCaption.text;
            Data.TimerRunningCaption = _inputFieldRunningCaption.text;
            
            CommunicationSystem.SendServerActivity(Data, onSuccess);
        }

        protected override void SetUiFromData()
        {
            _inputFieldStartTimeCaption.text = Data.OptionalStartCaption;
            _inputFieldEndTimeCaption.text = Data.OptionalEndCaption;
            _inputFieldRunningCaption.text = Data.TimerRunningCaption;
            // The duration is written as a plain integer, so Send can parse it back unchanged.
            _inputFieldActiveDurationInSeconds.text = Data.ActiveDurationInSeconds.ToString();
        }
    }
}
