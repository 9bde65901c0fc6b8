/*
 * List entry for one event. InitWith keeps the event data, sets the localized name, starts loading
 * the picture and shows the item. The about button raises OnWantAbout and both go buttons raise
 * OnWantGo, each with the stored data, so navigation is left to subscribers.
 */
using System;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Server.Model.Data;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.Events.Components
{
    public class EventItem : MonoBehaviour
    {
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private BaseTextLocalizer _textName;
        [SerializeField] private Button _buttonAbout;
        [SerializeField] private Button _buttonGo;
        [SerializeField] private Button _buttonGoBig;
        
        #region Event Handlers

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscribers never hits a
        /// null delegate.
        /// </summary>
        public event Action<EventData> OnWantAbout = _ => { };
        public event Action<EventData> OnWantGo = _ => { };

        #endregion

        private EventData _eventData;
        private string _localizationNames;
        private string _pictureUrl;
        private int _eventId;
        
        /// <summary>
        /// Reads the stored data, so it is valid only after InitWith.
        /// </summary>
        public bool IsPrivate => _eventData.IsPrivate;

        public void InitWith(EventData eventData)
        {
            _eventData = eventData;
            _eventId = eventData.EventId;
            _localizationNames = eventData.NameLocalizations;
            _pictureUrl = eventData.PictureUrl;
            
            UpdateEventView();
        }

        private void Awake()
        {
            _buttonAbout.onClick.AddListener(AboutClickHandler);
            _buttonGo.onClick.AddListener(HandleGo);
            _buttonGoBig.onClick.AddListener(HandleGo);
        }

        private void AboutClickHandler()
        {
            OnWantAbout?.Invoke(_eventData);
		}

        private void HandleGo()
        {
            OnWantGo?.Invoke(_eventData);
        }

        private void UpdateEventView()
        {
            BaseTextLocalizer.AddLocalizationAndChangeId(_textName, _localizationNames);

            UpdatePhoto();
            
            gameObject.SetActive(true);
        }

        private void UpdatePhoto()
        {
            // The image is keyed by the event id with an "e" prefix; for example, event 42 uses
            // key e42.
            _loadingHelper.Set("e" + _eventId, _pictureUrl);
        }
    }
}
