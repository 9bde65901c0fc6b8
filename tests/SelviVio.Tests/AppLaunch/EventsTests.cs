/*
 * Opens the events screen as a guest and as an invited, signed-in user. It checks which EventItems
 * are listed and which of them are active, the private/public toggles, the back button's label and
 * target, picture loading, and the about subview. Items reads the screen's private list, hidden
 * items included, and ShownIds narrows it to the active items' ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.Events.Components;
using SelviVio.App.Screens.Launching.Events.Subviews;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>The events list for a guest and for a signed-in user.</summary>
    public class EventsTests : IDisposable
    {
        public EventsTests() => World.Clear();

        public void Dispose() => Launch.Stop();

        /// <summary>
        /// Only the private list is read, so this includes items that are listed but hidden.
        /// </summary>
        private static List<EventItem> Items => (List<EventItem>)Launch.Shown<EventsScreen>().Get("_eventItems");

        /// <summary>The ids of the listed events that are shown.</summary>
        private static int[] ShownIds => Items.Where(i => i.gameObject.activeSelf).Select(i => (int)i.Get("_eventId")).ToArray();

        [Fact]
        public void AGuestRetriesAFailedRequestAndSeesThePublicEventsOnly()
        {
            Launch.Start();
            // The error is set before the guest button, so the first events request fails and the
            // slow-connection message appears.
            FirebaseFirestore.SimulatedError = FirestoreError.Unavailable;
            Launch.Run("click SelectLanguageScreen._buttonNext", "click WelcomeScreen._buttonAsGuest");

            Assert.Equal("The connection is slow.", Launch.Message);

            // The error is cleared before OK is clicked, so the retry that follows succeeds.
            FirebaseFirestore.SimulatedError = null;
            Launch.Run("click MessagePopupSubview._buttonOk");
            var screen = Launch.Shown<EventsScreen>();

            Assert.Equal(new[] { 1001 }, ShownIds);
            // Guests do not get the private/public toggle.
            Assert.False(((Toggle)screen.Get("_toggleEvents")).gameObject.activeInHierarchy);
            Assert.Equal("Back", Launch.Text(screen, "_textBack"));

            // The event's picture, named by its PictureUrl, is loaded from the CDN and shown.
            var picture = (RawImage)Items[0].Get("_loadingHelper").Get("_rawImageFitterPhoto").Get("_rawImage");
            // The wait is capped at 100 frames. FramesUntil returns false if the texture has not
            // arrived by then.
            Assert.True(Host.FramesUntil(() => picture.texture != null, 100));
            Assert.Equal((16, 8), (picture.texture.width, picture.texture.height));

            Launch.Run("click EventsScreen._buttonBack");
            Assert.Equal("WelcomeScreen", Launch.Shown());
        }

        [Fact]
        public void AnInvitedUserSwitchesBetweenPrivateAndPublicEventsAndReadsAbout()
        {
            Launch.Start();
            Launch.Register("lea@example.com", "secret1", "Lea");
            // The first document invites the user to event 1002. The second adds a public event,
            // 1003, which does not appear in the list asserted below.
            FirebaseFirestore.LoadDocuments(
                "{\"accountsEvents/lea@example.com/events/1002\": {\"EventId\": 1002}," +
                " \"events/1003\": {\"EventId\": 1003, \"NameLocalizations\": \"Old Fair\", \"IsPrivate\": false, \"IsActual\": true, \"EventsGeneration\": 0}}");
            Launch.Auth.SignInWithEmailAndPasswordAsync("lea@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext", "on EventsScreen._toggleEvents");
            var screen = Launch.Shown<EventsScreen>();

            // Both events are listed whatever the toggle shows, so the ids are sorted before the
            // comparison because the list order is not fixed.
            Assert.Equal(new[] { 1001, 1002 }, Items.Select(i => (int)i.Get("_eventId")).OrderBy(i => i));
            Assert.True(((Toggle)screen.Get("_toggleEvents")).gameObject.activeInHierarchy);
            Assert.Equal(new[] { 1002 }, ShownIds);

            // The demo toggle switches the screen from the private events to the public ones.
            Launch.Run("on EventsScreen._toggleDemo");
            Assert.Equal(new[] { 1001 }, ShownIds);

            ((Button)Items.Single(i => i.gameObject.activeSelf).Get("_buttonAbout")).onClick.Invoke();
            var about = Launch.Shown<AboutEventSubview>();
            Assert.Equal(("Spring Expo", "1 May 2027", "An open fair of studios and their games."),
                (Launch.Text(about, "_textName"), Launch.Text(about, "_textDate"), Launch.Text(about, "_textAbout")));

            // A signed-in user sees "Profile" on the back button, which leads to the profile
            // screen instead of the welcome screen.
            Assert.Equal("Profile", Launch.Text(screen, "_textBack"));
            Launch.Run("click EventsScreen._buttonBack");
            Assert.Equal("ProfilePhotoScreen", Launch.Shown());
        }
    }
}
