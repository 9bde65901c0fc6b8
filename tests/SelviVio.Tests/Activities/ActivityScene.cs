using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ChatServer;
using Firebase.Firestore;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Activities.Entities.Triggered;
using PrinoNo.EnumLib.Model.Data;
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Modules;
using SelviVio.App.Model.Players;
using SelviVio.App.Screens.Common.Components;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Popups.Confirm;
using SelviVio.App.Screens.Common.Popups.Dialog;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Common.Popups.Message;
using SelviVio.Core.Components.Conditions;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using SelviVio.Tests.Chat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Components.Graphics;
using Xunit;

namespace SelviVio.Tests.Activities
{
    /// <summary>
    /// Plays the scene's and the admin's part for the activity tests: the current user 1 connected
    /// to the chat, the activity names, CoreActivitiesModule and the basic popups; activities are
    /// woken and put to sleep as the admin panel does, and their settings are sent as its settings
    /// items do.
    /// </summary>
    internal static class ActivityScene
    {
        public const int Me = 1;
        public const int Room = 100;

        /// <summary>ChatTests' static constructor does the one-time ServerService and CommunicationSystem init.</summary>
        static ActivityScene() => RuntimeHelpers.RunClassConstructor(typeof(ChatTests).TypeHandle);

        public static void Start(long myRoles = 0)
        {
            World.Clear();
            ChatHub.ResetAll();
            FirebaseFirestore.ResetAll();
            SharedModel.ResetData();
            UsersModel.ResetData();
            ActivitiesModel.ResetData();
            UsersModel.PrepareCurrent(Me, myRoles);
            UsersModel.CurrentBadge.Name = "Me Myself";
            SharedModel.PrepareEventWith(new StartEventData { _eventId = 77, _userEmail = "me@example.org" });
            ServerService.RequestServerTime();
            ChatService.Connect();
            // The user stands in room 100, as the navigation's room change leaves the chat.
            ChatService.HandleRoomChanged(Room, new List<int> { Room });
            Assert.True(Host.FramesUntil(() => ChatService.CanChat && ServerService.WasServerTimeReceived, 10));
            Host.Build(() =>
            {
                World.Add<ActivityEnumContainer>()._items.Add(new EnumItem { _name = "Activity", _count = 60 });
                World.Add<CoreActivitiesModule>().Set("_slotsItems", new List<SlotsData>());
                BuildPopups();
            });
        }

        /// <summary>Leaves no user, shared or activity data, observed players or tracked character to the tests that come next.</summary>
        public static void Stop()
        {
            World.Clear();
            NavigationModule.StopTracking();
            PlayersModel.HandleRoomJoined(0, new List<int>());
            UsersModel.ResetData();
            SharedModel.ResetData();
            ActivitiesModel.ResetData();
        }

        /// <summary>An activity entity with its conditions container, set up by the caller before it wakes.</summary>
        public static T Activity<T>(int activityId, Action<T> setup = null) where T : Component
        {
            T activity = null;
            Host.Build(() =>
            {
                var go = new GameObject(typeof(T).Name);
                var conditions = go.AddComponent<ConditionsContainer>();
                activity = go.AddComponent<T>().Set("_activityId", activityId).Set("_conditionsToRun", conditions);
                setup?.Invoke(activity);
            });
            return activity;
        }

        /// <summary>A condition that holds while the current user has the role.</summary>
        public static PlayerRoleCondition RoleCondition(GameObject go, int roleId) =>
            go.AddComponent<PlayerRoleCondition>()
                .Set("_userIdProviderMode", UserIdProviderMode.UseCurrentUserId)
                .Set("_requestedPlayerRoleId", roleId);

        public static void ChangeMyRoles(long mask)
        {
            UsersModel.CurrentPlayerRole.Mask = mask;
            CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRole);
            Host.Frames(3);
        }

        /// <summary>Plays what the scene's trigger conditions hear: the character touching the object.</summary>
        public class Touching : BaseCondition
        {
            private bool _isTouched;

            protected override bool IsConditionRespected() => _isTouched;

            public void Set(bool isTouched)
            {
                _isTouched = isTouched;
                UpdateStateImpl();
            }
        }

        /// <summary>An activator of the scene that shows the object while its condition holds.</summary>
        public static T ShownWhile<T>(GameObject shown) where T : BaseCondition
        {
            shown.SetActive(false);
            var go = new GameObject("activator");
            go.AddComponent<ConditionsContainer>();
            var condition = go.AddComponent<T>();
            go.AddComponent<ActivatorEntity>().Set("_gameObjectsActivator", go.AddComponent<ActionGameObjectsActivator>()
                .Set("_gameObjectsToActivate", new List<GameObject> { shown }));
            return condition;
        }

        /// <summary>A component of the activity's parts, given the id provider that the scene gives it.</summary>
        public static T Part<T, TProvider>(GameObject parent = null) where T : Component where TProvider : ActivityIdProvider
        {
            var part = World.Add<T>(parent);
            return part.Set("_activityIdProvider", part.gameObject.AddComponent<TProvider>());
        }

        /// <summary>The admin panel's send of the activity's settings.</summary>
        public static void SendSettings<T>(int activityId, T settings) where T : BaseSettingsData, new()
        {
            settings.ActivityId = activityId;
            settings.DataId = 1;
            CommunicationSystem.SendServerActivity(settings);
            Host.Frames(3);
        }

        /// <summary>The admin panel's wake (or sleep) of an activity, and the frames until every client hears it.</summary>
        public static void Wake(int activityId, bool wake = true)
        {
            var activities = SharedModel.GetOrInitServer<ActivitiesData>(5);
            var activity = activities.FindNonSleepingActivity(activityId);
            if (wake && activity == null)
                activities.NonSleepingActivities.Add(new ActivityData { ActivityId = activityId, StartServerTime = ServerService.GetServerTime() });
            else if (!wake && activity != null)
                activities.NonSleepingActivities.Remove(activity);
            CommunicationSystem.SendServerShared(activities);
            Host.Frames(6);
        }

        public static GameObject Child(GameObject parent, string name = "child")
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static TextProLocalizer Localizer(GameObject parent)
        {
            var go = Child(parent, "text");
            // The editor's OnValidate stores the label in the scene.
            return go.AddComponent<TextProLocalizer>().Set("_text", go.AddComponent<TextMeshProUGUI>());
        }

        public static string Shown(this BaseTextLocalizer localizer) => localizer.GetComponent<TMP_Text>().text;

        public static TMP_Text Text(GameObject parent) => World.Add<TextMeshProUGUI>(parent);

        /// <summary>Makes a prefab of a component whose object the setup fills.</summary>
        public static T Prefab<T>(Action<T> setup = null) where T : Component
        {
            T prefab = null;
            Host.Build(() =>
            {
                prefab = new GameObject(typeof(T).Name).AddComponent<T>();
                setup?.Invoke(prefab);
                Host.MakePrefab(prefab);
            });
            return prefab;
        }

        /// <summary>A popup of the scene: its fields are set and it starts hidden.</summary>
        public static T Popup<T>(GameObject parent, Action<T> setup) where T : Component
        {
            var popup = World.Add<T>(parent);
            setup(popup);
            popup.gameObject.SetActive(false);
            return popup;
        }

        private static void BuildPopups()
        {
            var root = World.Add<BasicPopups>();
            var go = root.gameObject;
            var message = Popup<MessagePopupSubview>(go, p => p
                .Set("_textContent", Localizer(p.gameObject)).Set("_textButton", Localizer(p.gameObject)).Set("_buttonOk", World.Add<Button>(p.gameObject)));
            var confirm = Popup<ConfirmPopupSubview>(go, p => p
                .Set("_textContent", Localizer(p.gameObject)).Set("_buttonYes", World.Add<Button>(p.gameObject)).Set("_buttonNo", World.Add<Button>(p.gameObject)));
            var dialogItem = Prefab<DialogItem>(i => i.Set("_textButton", Localizer(i.gameObject)).Set("_button", i.gameObject.AddComponent<Button>()));
            var dialog = Popup<DialogPopupSubview>(go, p => p
                .Set("_textContent", Localizer(p.gameObject)).Set("_itemPrefab", dialogItem).Set("_transformButtonsContainer", Child(p.gameObject).transform));
            var loading = Popup<LoadingPopupSubview>(go, p => p
                .Set("_container", Child(p.gameObject)).Set("_opaqueBackground", Child(p.gameObject)).Set("_quitSubview", Child(p.gameObject))
                .Set("_progressHelper", World.Add<ProgressHelper>(p.gameObject).Set("_circleProgress", World.Add<BaseCircleGraphic>(p.gameObject)))
                .Set("_textContent", Localizer(p.gameObject)).Set("_textProgress", Text(p.gameObject)));
            root.Set("_messagePopup", message).Set("_confirmPopup", confirm).Set("_dialogPopup", dialog).Set("_loadingPopup", loading);
        }

        public static void Click(this Button button) => button.onClick.Invoke();
    }
}
