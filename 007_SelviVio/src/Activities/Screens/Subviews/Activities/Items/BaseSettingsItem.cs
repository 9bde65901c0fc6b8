/*
 * Settings panels for the activities admin view. The non-generic base owns the name label and the
 * send, close and background buttons, and turns their clicks into events. The generic layer holds
 * a settings object of type T and fills it from ActivitiesSettingsModel or requests it from the
 * server. Subclasses push Data into the UI and implement the upload.
 */
using System;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model;
using SelviVio.Core.Systems.Communication;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.EnumLib.Model;

namespace SelviVio.Activities.Screens.Subviews.Activities.Items
{
    public abstract class BaseSettingsItem : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textName;
        [SerializeField] private Button _buttonSend;
        [SerializeField] private Button _buttonClose;
        [SerializeField] private Button _buttonBackground;

        public event Action OnStartSending = () => { };
        public event Action OnSendingSuccess = () => { };
        public event Action OnWantClose = () => { };
        public int ActivityId { get; private set; }

        //__________________________________________________________________________________________
        public virtual void Init(int activityId)
        {
            ActivityId = activityId;
            _textName.text = EnumModel.GetEnumName<ActivityEnumAttribute>(activityId);
        }

        /// <summary>
        /// Implementations receive the success callback and are expected to call it once the upload
        /// has succeeded.
        /// </summary>
        protected abstract void Send(Action onSuccess);

        //__________________________________________________________________________________________
        protected virtual void OnEnable()
        {
            _buttonSend.onClick.AddListener(SendClickHandler);
            _buttonClose.onClick.AddListener(CloseOrBackgroundClickHandler);
            // Both close and background clicks only request closing. The owning view detaches the
            // handlers and destroys the panel.
            _buttonBackground.onClick.AddListener(CloseOrBackgroundClickHandler);
        }

        protected virtual void OnDisable()
        {
            _buttonSend.onClick.RemoveListener(SendClickHandler);
            _buttonClose.onClick.RemoveListener(CloseOrBackgroundClickHandler);
            _buttonBackground.onClick.RemoveListener(CloseOrBackgroundClickHandler);
        }

        //__________________________________________________________________________________________
        private void SendClickHandler()
        {
            // OnStartSending is raised before Send runs, so listeners enter their sending state
            // first.
            OnStartSending?.Invoke();
            
            // The current OnSendingSuccess delegate is passed in, so onSuccess notifies the
            // handlers that were subscribed at click time.
            Send(OnSendingSuccess);
        }

        private void CloseOrBackgroundClickHandler()
        {
            OnWantClose?.Invoke();
        }
    }

    public abstract class BaseSettingsItem<T> : BaseSettingsItem where T : BaseSettingsData, new()
    {
        /// <summary>
        /// Settings records are addressed by activity id plus this fixed data id, which is also
        /// written into Data before a request.
        /// </summary>
        private const int ActivitySettingsDataId = 1;
        
        /// <summary>
        /// Starts as an empty T, so subclasses have a non-null object before any data arrives.
        /// </summary>
        protected T Data { get; private set; } = new T();
        
        protected override void OnEnable()
        {
            base.OnEnable();

            ActivitiesSettingsModel.AddHandler<T>(HandleData);
            // The lookup waits a frame so that Init, which the owner calls after Instantiate, has
            // set ActivityId before it is used.
            CoroutinesUtil.CallNextFrame(this, HandleOrRequestData);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            ActivitiesSettingsModel.RemoveHandler<T>(HandleData);
        }

        //__________________________________________________________________________________________
        private void HandleOrRequestData()
        {
            // Settings already held are applied directly. Otherwise Data is stamped with both ids
            // and a retrying request is made, and its reply is expected through HandleData,
            // registered in OnEnable.
            if (ActivitiesSettingsModel.HasReceivedSettings(ActivityId))
            {
                HandleData(ActivitiesSettingsModel.GetSettings<T>(ActivityId));
            }
            else
            {
                Data.DataId = ActivitySettingsDataId;
                Data.ActivityId = ActivityId;
                CommunicationSystem.RequestActivityUntilSuccess<T>(ActivityId, ActivitySettingsDataId, 5f);
            }
        }

        private void HandleData(T data)
        {
            // Handlers are registered per type T, so panels of other activities sharing T can
            // receive this data too. The id check keeps only this activity's record.
            if (data.ActivityId == ActivityId)
            {
                Data = data;
                SetUiFromData();
            }
        }

        protected abstract void SetUiFromData();
    }
}
