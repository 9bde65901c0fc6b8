/*
 * Static hub for an in-game session. StartGameplay subscribes handlers to user-data, chat,
 * network, navigation, player and character events, creates the local and already observed remote
 * characters, and starts a per-frame pruning coroutine. StopGameplay removes the same handlers,
 * stops that coroutine and tears down tracking and characters. The start pose is shared state,
 * used when the local character appears and when the networked character is made on room join.
 * Start and stop are meant to be called in pairs, since each start adds the handlers again.
 */
using SelviVio.App.Model.Players;
using SelviVio.App.Modules.Character;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Systems.Communication.Model.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Core.Systems;
using PrinoNo.CoreLib.Patterns.Singleton;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Systems.Gameplay
{
    public class GameplaySystem : BaseMonoSystem<GameplaySystem>
    {
        /// <summary>
        /// Set through SetStartPose before StartGameplay, so that both the local and the networked
        /// character pick it up.
        /// </summary>
        private static Pose _startPose;
        /// <summary>
        /// Kept so that StopGameplay can stop this exact coroutine on the singleton.
        /// </summary>
        private static Coroutine _coroutineDestroy;

        public static void SetStartPose(Pose pose)
        {
            _startPose = pose;
        }

        public static void StartGameplay()
        {
            UsersModel.DataEvents.AddHandler<Core.Model.Users.Data.AvatarUserData>(AvatarHandler);
            UsersModel.DataEvents.AddHandler<Core.Model.Users.Data.PlayerRoleData>(PlayerRoleHandler);
            UsersModel.DataEvents.AddHandler<Core.Model.Users.Data.SitData>(SitHandler);
            UsersModel.DataEvents.AddHandler<Core.Model.Users.Data.RoomAreaData>(RoomAreaHandler);
            
            ChatService.DataEvents.AddHandler<UserPingData>(PlayersModel.HandleUserPing);
            ChatService.DataEvents.AddHandler<ExitGameData>(PlayersModel.HandleExitGame);
            
            NetworkService.OnRoomJoined += RoomJoinedHandler;
            NetworkService.OnPlayerAdded += PlayersModel.HandleOtherPlayerAdded;
            NetworkService.OnOtherPlayerRemoved += PlayersModel.HandleOtherPlayerRemoved;

            NavigationModule.OnRoomChanged += HandleNavigationRoom;

            // Forwards observation changes to the character module, so remote characters spawn and
            // despawn as players enter or leave observation.
            PlayersModel.OnOtherObservedAdded += CharacterModule.CreateOtherCharacterIfNotExist;
            PlayersModel.OnOtherObservedRemoved += CharacterModule.DestroyOtherCharacterIfExist;
            
            CharacterModule.OnMyLocalCharacterCreated += MyLocalCharacterCreatedHandler;

            // Order matters here. Observed rooms are pushed first, so the observed player list is
            // current before other characters are built from it. The local character is created
            // only after OnMyLocalCharacterCreated has a subscriber, so its creation callback is
            // not missed.
            HandleNavigationRoom();
            CreateMyLocalCharacter();
            CreateOtherCharacters();

            // Static methods have no instance of their own, so the coroutine is started on the
            // singleton instance.
            _coroutineDestroy = LatentMonoSingleton<GameplaySystem>.Instance.StartCoroutine(RemoveObservedWithoutRoomCoroutine());
        }

        public static void StopGameplay()
        {
            UsersModel.DataEvents.RemoveHandler<Core.Model.Users.Data.AvatarUserData>(AvatarHandler);
            UsersModel.DataEvents.RemoveHandler<Core.Model.Users.Data.PlayerRoleData>(PlayerRoleHandler);
            UsersModel.DataEvents.RemoveHandler<Core.Model.Users.Data.SitData>(SitHandler);
            UsersModel.DataEvents.RemoveHandler<Core.Model.Users.Data.RoomAreaData>(RoomAreaHandler);
            
            ChatService.DataEvents.RemoveHandler<UserPingData>(PlayersModel.HandleUserPing);
            ChatService.DataEvents.RemoveHandler<ExitGameData>(PlayersModel.HandleExitGame);
            
            NetworkService.OnRoomJoined -= RoomJoinedHandler;
            NetworkService.OnPlayerAdded -= PlayersModel.HandleOtherPlayerAdded;
            NetworkService.OnOtherPlayerRemoved -= PlayersModel.HandleOtherPlayerRemoved;

            NavigationModule.OnRoomChanged -= HandleNavigationRoom;

            PlayersModel.OnOtherObservedAdded -= CharacterModule.CreateOtherCharacterIfNotExist;
            PlayersModel.OnOtherObservedRemoved -= CharacterModule.DestroyOtherCharacterIfExist;
            
            CharacterModule.OnMyLocalCharacterCreated -= MyLocalCharacterCreatedHandler;

            // Without this, the loop would keep pruning every frame after gameplay ends.
            LatentMonoSingleton<GameplaySystem>.Instance.StopCoroutine(_coroutineDestroy);

            NavigationModule.StopTracking();
            CharacterModule.DestroyMyLocalCharacter();
            CharacterModule.DestroyAllOtherCharacters();
        }

        /// <summary>
        /// Updates the avatar view of the matching remote character. Updates for users with no
        /// local character entity are ignored.
        /// </summary>
        private static void AvatarHandler(Core.Model.Users.Data.AvatarUserData data)
        {
            var otherLocalCharacterEntity = CharacterModule.GetOtherLocalCharacter(data.UserId);
            if (otherLocalCharacterEntity != null)
                otherLocalCharacterEntity.UpdateAvatarView(data.Data);
        }
        
        private static void PlayerRoleHandler(Core.Model.Users.Data.PlayerRoleData data)
        {
            UpdateInterestRelatedFor(data.UserId);
        }

        private static void SitHandler(Core.Model.Users.Data.SitData data)
        {
            var otherLocalCharacterEntity = CharacterModule.GetOtherLocalCharacter(data.UserId);
            if (otherLocalCharacterEntity != null)
                otherLocalCharacterEntity.HandleSit(data);
        }

        /// <summary>
        /// Goes through UpdateInterestRelated, which refreshes every remote character when the
        /// current user moved, and then passes the data on to the players model.
        /// </summary>
        private static void RoomAreaHandler(Core.Model.Users.Data.RoomAreaData data)
        {
            UpdateInterestRelated(data.UserId);
            PlayersModel.HandleRoomArea(data);
        }

        /// <summary>
        /// The networked character is created at the start pose before the players model records
        /// the room and its player ids.
        /// </summary>
        private static void RoomJoinedHandler(int roomId, List<int> roomPlayers)
        {
            CharacterModule.CreateMyNetworkCharacter(_startPose);
            PlayersModel.HandleRoomJoined(roomId, roomPlayers);
        }

        /// <summary>
        /// Also subscribed to OnRoomChanged, so the observed room set is pushed both at start and
        /// on every room change.
        /// </summary>
        private static void HandleNavigationRoom()
        {
            PlayersModel.HandleNavigationRoom(NavigationModule.RoomsToObserve);
        }

        /// <summary>
        /// Places the new character at the start pose before navigation begins tracking its
        /// transform.
        /// </summary>
        private static void MyLocalCharacterCreatedHandler(Transform transformMyCharacter)
        {
            transformMyCharacter.SetPose(_startPose);

            NavigationModule.StartTracking(transformMyCharacter);
        }

        private static void CreateMyLocalCharacter()
        {
            CharacterModule.CreateMyLocalCharacter(UsersModel.CurrentUserId);
        }

        private static void CreateOtherCharacters()
        {
            var otherObservedPlayers = PlayersModel.GetOtherObservedPlayers();
            foreach (var userId in otherObservedPlayers)
                CharacterModule.CreateOtherCharacterIfNotExist(userId);
        }

        /// <summary>
        /// Example: if the current user, say id 5, changes area, every remote character refreshes.
        /// If user 9 changes area, only user 9's character refreshes, and only when it exists.
        /// </summary>
        private static void UpdateInterestRelated(int userId)
        {
            if (userId == UsersModel.CurrentUserId)
            {
                var characterEntities = CharacterModule.GetOtherLocalCharacters();
                foreach (var characterEntity in characterEntities)
                    characterEntity.UpdateInterestRelated();
            }
            else
            {
                UpdateInterestRelatedFor(userId);
            }
        }

        private static void UpdateInterestRelatedFor(int otherUserId)
        {
            var otherLocalCharacterEntity = CharacterModule.GetOtherLocalCharacter(otherUserId);
            if (otherLocalCharacterEntity != null)
                otherLocalCharacterEntity.UpdateInterestRelated();
        }

        /// <summary>
        /// Endless loop that yields one frame per pass, so observed players without a room are
        /// removed each frame until the coroutine is stopped.
        /// </summary>
        private static IEnumerator RemoveObservedWithoutRoomCoroutine()
        {
            while (true)
            {
                PlayersModel.RemoveObservedWithoutRoom();
                yield return null;
            }
        }
    }
}
