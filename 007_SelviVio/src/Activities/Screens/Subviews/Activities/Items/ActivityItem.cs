/*
 * One row of the activities admin list. It shows the activity's enum name and decides, from the
 * activity's state and settings, which of the wake, sleep and settings buttons apply. Clicks are
 * forwarded as events carrying the activity id, and the owning view makes the actual change.
 * Button listeners exist only while the row is enabled.
 */
using System;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.EnumLib.Model;

namespace SelviVio.Activities.Screens.Subviews.Activities.Items
{
    public class ActivityItem : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textName;
        [SerializeField] private Button _buttonWakeUp;
        [SerializeField] private Button _buttonSleep;
        [SerializeField] private Button _buttonSettings;
        [SerializeField] private GameObject _gameObjectNonSleep;

        /// <summary>
        /// Empty default handlers keep Invoke from throwing when nothing is subscribed.
        /// </summary>
        public event Action<int> OnWantWakeUp = _ => { };
        public event Action<int> OnWantSleep = _ => { };
        public event Action<int> OnWantSettings = _ => { };
        public int ActivityId { get; private set; }

        //__________________________________________________________________________________________
        public void Init(int activityId)
        {
            ActivityId = activityId;
            _textName.text = EnumModel.GetEnumName<ActivityEnumAttribute>(activityId);
        }

        public void UpdateState()
        {
            // Any state other than Sleeping counts as non-sleeping.
            var isSleeping = ActivitiesStatesModel.GetActivityState(ActivityId) == ActivityState.Sleeping;
            var isNonSleeping = !isSleeping;
            var hasGameSettings = ActivitiesSettingsModel.CanHaveSettings(ActivityId);
            
            // Activities that cannot have settings count as already having them, so their wake
            // button does not wait for data.
            var receivedSettings = ActivitiesSettingsModel.HasReceivedSettings(ActivityId) || !hasGameSettings;

            // Resulting layout: a non-sleeping row shows the marker and Sleep only. A sleeping row
            // shows Settings when it can have settings, and shows Wake once its settings have
            // arrived or when none are needed. For example, a sleeping timer whose settings have
            // not arrived shows Settings but no Wake.
            _gameObjectNonSleep.SetActive(isNonSleeping);
            _buttonSleep.gameObject.SetActive(isNonSleeping);
            _buttonSettings.gameObject.SetActive(isSleeping && hasGameSettings);

            _buttonWakeUp.gameObject.SetActive(isSleeping && receivedSettings);
        }

        //__________________________________________________________________________________________
        private void OnEnable()
        {
            _buttonWakeUp.onClick.AddListener(WakeUpClickHandler);
            _buttonSleep.onClick.AddListener(WakeSleepClickHandler);
            _buttonSettings.onClick.AddListener(SettingsClickHandler);
        }

        private void OnDisable()
        {
            _buttonWakeUp.onClick.RemoveListener(WakeUpClickHandler);
            _buttonSleep.onClick.RemoveListener(WakeSleepClickHandler);
            _buttonSettings.onClick.RemoveListener(SettingsClickHandler);
        }
        
        //__________________________________________________________________________________________
        private void WakeUpClickHandler()
        {
            OnWantWakeUp?.Invoke(ActivityId);
        }

        private void WakeSleepClickHandler()
        {
            OnWantSleep?.Invoke(ActivityId);
        }

        private void SettingsClickHandler()
        {
            OnWantSettings?.Invoke(ActivityId);
        }
    }
}
