/*
 * Lists the events returned by the server and lets the user read about one or start one. Each
 * enable relabels the back button by auth state, hides the toggle group and requests the list. On
 * success one EventItem is built per event whose EventsGeneration is 1, and HandleToggles then
 * picks what is visible. Items are destroyed on disable, so every showing rebuilds from a new
 * request. Starting an event needs an up-to-date app: the chosen event is kept in a static field
 * while a user id is requested, and that handler builds the start data and finishes the launching
 * app.
 */
using SelviVio.App.Apps;
using SelviVio.App.Modules.Launcher;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Launching.Events.Components;
using SelviVio.App.Screens.Launching.Events.Subviews;
using SelviVio.App.Screens.Launching.Profile;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Launching.Events
{
    public class EventsScreen : BaseLaunchingScreen
    {
        /// <summary>
        /// Static so the static UserIdHandler can read the event picked in WantGoHandler; it holds
        /// only the most recent pick.
        /// </summary>
        private static EventData _eventDataWantGo;

        #region Polias
        [SerializeField] private Button _buttonBack;
        [SerializeField] private TextProLocalizer _textBack;
        [SerializeField] private GameObject _toggles;
        [SerializeField] private Toggle _toggleEvents;
        [SerializeField] private Toggle _toggleDemo;
        [SerializeField] private EventItem _eventItemPrefab;
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private AboutEventSubview _aboutEventSubview;
        #endregion Polias
        
        /// <summary>
        /// Live items in creation order, filled by AddItem and emptied only by ClearItems.
        /// </summary>
        private readonly List<EventItem> _eventItems = new List<EventItem>();

        #region Unity lifecycle
        private void Awake()
        {
            _toggleEvents.onValueChanged.AddListener(_ => HandleToggles());
            _toggleDemo.onValueChanged.AddListener(_ => HandleToggles());
            _buttonBack.onClick.AddListener(HandleBack);
        }

        private void OnEnable()
        {
            // The label matches where HandleBack goes: the profile key for a signed-in user,
            // otherwise Back.
            _textBack.ChangeId(ServerService.ExistAuthUser ? "lnch.Profile" : "Back");
            
            // The toggles stay hidden until the new list arrives and HandleToggles decides.
            GameObjectUtil.ChangeStateIfNeed(_toggles, false);
            RequestAvailableEvents();
        }

        private void OnDisable()
        {
            ClearItems();
        }
        #endregion Unity lifecycle

        #region Private
        private void HandleBack()
        {
            if (ServerService.ExistAuthUser)
            {
                Go<ProfilePhotoScreen>();
            }
            else
            {
                Go<WelcomeScreen>();
            }
        }

        /// <summary>
        /// The toggles appear only when the list mixes private and public items, and then only
        /// items whose IsPrivate equals the Events toggle stay active. Example: 2 private and 3
        /// public items with the Events toggle on leave the 2 private ones shown. With only one
        /// kind, the toggles hide and no item is switched.
        /// </summary>
        private void HandleToggles()
        {
            var containsPrivate = _eventItems.Exists(i => i.IsPrivate);
            var containsPublic = _eventItems.Exists(i => !i.IsPrivate);
            var isNeedToggles = containsPrivate && containsPublic;
            var isPrivateSelected = _toggleEvents.isOn;
            
            GameObjectUtil.ChangeStateIfNeed(_toggles, isNeedToggles);
            
            if (isNeedToggles)
            {
                _eventItems.ForEach(i => i.gameObject.SetActive(i.IsPrivate == isPrivateSelected));
            }
        }

        private void RequestAvailableEvents()
        {
            Loading.ShowMinimal(3f);
            ServerService.RequestAvailableEvents(EventsSuccessHandler, EventsAnyFailHandler);
        }

        private void EventsSuccessHandler(IEnumerable<EventData> events)
        {
            Loading.Hide();
            AddItems(events);
            HandleToggles();
        }

        private void EventsAnyFailHandler()
        {
            Loading.Hide();
            // The retry action calls RequestAvailableEvents again, which shows the loader once
            // more.
            Message.Show("LowInternet", "TryAgain", RequestAvailableEvents);
        }

        private void AddItems(IEnumerable<EventData> events)
        {
            // Events with any other EventsGeneration value are dropped, so they never count in the
            // toggle check.
            events.Where(e => e.EventsGeneration == 1).ToList().ForEach(AddItem);
        }

        private void AddItem(EventData eventData)
        {
            var eventItem = Instantiate(_eventItemPrefab, _transformItemsContainer);
            eventItem.InitWith(eventData);
            eventItem.OnWantAbout += _aboutEventSubview.Show;
            eventItem.OnWantGo += WantGoHandler;
            _eventItems.Add(eventItem);
        }

        private void ClearItems()
        {
            _eventItems.ForEach(e => Destroy(e.gameObject));
            _eventItems.Clear();
        }

        private void WantGoHandler(EventData eventData)
        {
            // An outdated app gets the update popup instead of any server request.
            if (LauncherModule.IsAppActual)
            {
                _eventDataWantGo = eventData;
                Loading.ShowMinimal(3f);
                ServerService.RequestUserId(UserIdHandler, null, HandleFail);
            }
            else
            {
                ShowNeedUpdatePopup();
            }
        }

        private static void UserIdHandler()
        {
            Loading.Hide();
            LauncherModule.PrepareLaunchEvent(ServerService.CreateStartEventData(_eventDataWantGo));
            LaunchingApp.FinishApp();
        }
        #endregion Private
    }
}
