using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.Events.Components;
using SelviVio.App.Screens.Preparing.Badge;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe.Components;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>
    /// The join, the badge and the avatar in one run: ContentService keeps its steps for the whole process, as the
    /// game does, so the scenes that follow a join are walked once.
    /// </summary>
    public class JoinTests : IDisposable
    {
        public JoinTests() => World.Clear();

        public void Dispose() => Launch.Stop();

        [Fact]
        public void JoiningAnEventLoadsTheBadgeThenTheWardrobeThenTheGame()
        {
            Launch.Start();
            var uid = Launch.Register("max@example.com", "secret1", "Max Plain");
            FirebaseFirestore.LoadDocuments("{\"accountsEvents/max@example.com/events/1002\": " +
                "{\"EventId\": 1002, \"SpecialName\": \"Max Speaker\", \"StartPlayerRolesMask\": 6}}");
            Launch.Auth.SignInWithEmailAndPasswordAsync("max@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext", "on EventsScreen._toggleEvents");
            var items = (List<EventItem>)Launch.Shown<EventsScreen>().Get("_eventItems");
            ((Button)items.Single(i => i.gameObject.activeSelf).Get("_buttonGo")).onClick.Invoke();
            Host.Frame();

            // The event's data and the user's id and roles prepared, the launching app gone.
            Assert.Equal("LoadingPopupSubview", Launch.Shown());
            var id = (int)(long)Launch.Document("ids/user/map/" + uid)["Id"];
            Assert.Equal((1002, id, "Max Speaker"), (SharedModel.EventId, UsersModel.CurrentUserId, SharedModel.StartEventData._userName));
            Assert.Equal(6, UsersModel.CurrentPlayerRoleMask);
            Assert.Null(Object.FindObjectOfType<LaunchingApp>(true));

            // The badge needs a name and the policy, then, on its second page, one of the
            // scene's company categories; the last one, "other", takes a text.
            Assert.True(Host.FramesUntil(() => Launch.Shown<BadgeScreen>() != null, 300));
            var badge = Launch.Shown<BadgeScreen>();
            var name = (TMP_InputField)badge.Get("_inputName");
            Assert.Equal("Max Speaker", name.text);
            Launch.Run("type BadgeScreen._inputName  ", "click BadgeScreen._buttonNext");
            Assert.Equal("Please enter your name.", Launch.Message);
            Launch.Run("click MessagePopupSubview._buttonOk", "type BadgeScreen._inputName Max S", "click BadgeScreen._buttonNext");
            Assert.Equal("Please accept the privacy policy.", Launch.Message);
            Launch.Run("click MessagePopupSubview._buttonOk", "on BadgeScreen._togglePolicy", "click BadgeScreen._buttonNext");
            var categories = (TMP_Dropdown)badge.Get("_dropdownCategory");
            Assert.False(name.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "Company category...", "Studio", "Publisher", "Press", "Other" }, categories.options.Select(o => o.text));
            Launch.Run("click BadgeScreen._buttonNext");
            Assert.Equal("Please choose a company category.", Launch.Message);
            Launch.Run("click MessagePopupSubview._buttonOk", "choose BadgeScreen._dropdownCategory 4");
            Assert.True(((Component)badge.Get("_inputCompanyCategory")).gameObject.activeInHierarchy);
            Launch.Run("type BadgeScreen._inputCompanyCategory Indie", "click BadgeScreen._buttonNext");

            var card = UsersModel.CurrentBadge;
            Assert.Equal(("Max S", 3, "Indie"), (card.Name, card.CompanyCategory, card.SpecialCategory));

            // One avatar tile is on at a time, so Left after Right selects the left avatar
            // again; the avatar chosen is kept and the next scene follows. The game scene is the
            // game's part: an empty one stands for it, so no GameApp outlives this.
            Assert.True(Host.FramesUntil(() => Launch.Shown<WardrobePopupSubview>() != null, 300));
            var tiles = (List<AvatarItem>)Launch.Shown<WardrobePopupSubview>().Get("_avatarItems");
            UnityEngine.AddressableAssets.Addressables.RegisterScene("Scenes/Game", () => { });
            Launch.Run("click WardrobePopupSubview._buttonRight", "click WardrobePopupSubview._buttonLeft");
            Assert.Equal(new[] { true, false }, tiles.Select(t => ((Toggle)t.Get("_toggle")).isOn));
            Launch.Run("click WardrobePopupSubview._buttonRight", "click WardrobePopupSubview._buttonNext");

            var saved = new AvatarLocalData();
            saved.DeserializeBytes(Convert.FromBase64String(PlayerPrefs.GetString("selviVioLocal3")));
            Assert.Equal((1, 1), (saved.Data.PrefabIndex, UsersModel.CurrentAvatar.Data.PrefabIndex));
            Assert.True(Host.FramesUntil(() => SceneManager.GetActiveScene().name == "Scenes/Game", 300));
        }
    }
}
