using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ChatServer;
using Firebase.Firestore;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.App.Model.Players;
using SelviVio.App.Screens.Common.Popups;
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
using SelviVio.Core.Systems.Triggering;
using SelviVio.Player;
using SelviVio.Tests.Chat;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace SelviVio.Tests.Activities
{
    /// <summary>
    /// Plays what the activity tests can't take from the player's scenes: the current user 1 in the
    /// player's public event, connected to the chat, with the event's documents, my character and
    /// the main camera that the world's triggers look for; the admin's wake and settings as the
    /// admin panel sends them, and my role changes. The activities, their names and module and the
    /// basic popups come from the player's scenes.
    /// </summary>
    internal static class ActivityScene
    {
        public const int Me = 1;
        public const int Room = 100;
        public const int EventId = 1001;

        private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>ChatTests' static constructor does the one-time ServerService and CommunicationSystem init.</summary>
        static ActivityScene() => RuntimeHelpers.RunClassConstructor(typeof(ChatTests).TypeHandle);

        public static Transform MainCamera { get; private set; }

        public static void Start(long myRoles = 0)
        {
            World.Clear();
            ChatHub.ResetAll();
            FirebaseFirestore.ResetAll();
            FirebaseFirestore.LoadDocuments(File.ReadAllText(Path.Combine(Data, "firestore.json")));
            UnityWebRequest.MapHost("cdn.example", Path.Combine(Data, "cdn"));
            SharedModel.ResetData();
            UsersModel.ResetData();
            ActivitiesModel.ResetData();
            UsersModel.PrepareCurrent(Me, myRoles);
            UsersModel.CurrentBadge.Name = "Me Myself";
            SharedModel.PrepareEventWith(new StartEventData { _eventId = EventId, _userEmail = "me@example.org" });
            ServerService.RequestServerTime();
            ChatService.Connect();
            // The user stands in room 100, as the navigation's room change leaves the chat.
            ChatService.HandleRoomChanged(Room, new List<int> { Room });
            Assert.True(Host.FramesUntil(() => ChatService.CanChat && ServerService.WasServerTimeReceived, 10));
            Host.Build(() =>
            {
                Scenes.ActivitiesCore(null);
                SceneBuilder.Add<BasicPopups>(null);
                var camera = World.Add<CameraHolder>();
                camera._data = new CameraData { _cameraKind = CameraKind.Main, _camera = camera.gameObject.AddComponent<UnityEngine.Camera>(), _transform = camera.transform };
                MainCamera = camera.transform;
                NavigationModule.StartTracking(new GameObject("MyCharacter").transform);
                World.Add<TriggeringSystem>();
            });
        }

        /// <summary>Leaves no user, shared or activity data, observed players or tracked character to the tests that come next.</summary>
        public static void Stop()
        {
            // Activities go to sleep before they go, so none keeps waiting for its settings.
            var activities = SharedModel.GetOrInitServer<ActivitiesData>(5);
            activities.NonSleepingActivities.Clear();
            CommunicationSystem.SendServerShared(activities);
            Host.Frames(6);
            World.Clear();
            NavigationModule.StopTracking();
            PlayersModel.HandleRoomJoined(0, new List<int>());
            UsersModel.ResetData();
            SharedModel.ResetData();
            ActivitiesModel.ResetData();
            FirebaseFirestore.ResetAll();
        }

        /// <summary>Objects of the player's scene, built as a scene load builds them.</summary>
        public static T Build<T>(Func<T> build)
        {
            T built = default;
            Host.Build(() => built = build());
            return built;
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

        /// <summary>A condition that holds while the current user has the role, enabled once its role is set.</summary>
        public static PlayerRoleCondition RoleCondition(GameObject go, int roleId)
        {
            var condition = go.AddComponent<PlayerRoleCondition>()
                .Set("_userIdProviderMode", UserIdProviderMode.UseCurrentUserId)
                .Set("_requestedPlayerRoleId", roleId);
            condition.enabled = false;
            condition.enabled = true;
            return condition;
        }

        public static void ChangeMyRoles(long mask)
        {
            UsersModel.CurrentPlayerRole.Mask = mask;
            CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRole);
            Host.Frames(3);
        }

        /// <summary>My character walks to the point, and the world's triggers there hear it.</summary>
        public static void Walk(Vector3 position)
        {
            NavigationModule.TransformCharacter.position = position;
            Host.Frames(2);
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

        /// <summary>What a localized label shows: the text of the text object it names.</summary>
        public static string Shown(this BaseTextLocalizer localizer) =>
            localizer.Get("_text") is TMP_Text text ? text.text : ((Text)localizer.Get("_text")).text;

        public static T Field<T>(this Component component, string field) => (T)component.Get(field);

        public static void Click(this Button button) => button.onClick.Invoke();

        public static void Click(this Component component, string button) => component.Field<Button>(button).Click();
    }
}
