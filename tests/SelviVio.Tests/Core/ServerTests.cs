/*
 * Exercises ServerService against the Firebase Auth, Firestore and Storage classes, whose static
 * state the constructor resets so that each test starts with no users and no documents. Every
 * asynchronous call goes through Outcome, which supplies the ok, any and fail callbacks. Outcome
 * yields null on success or the ServerFailKind that was reported, and SignUp and LogIn wrap it.
 * Tests then check the service's cached state (AuthUserId, Account), documents read back with
 * Read, and the entries in FirebaseAuth.SentEmails. Documents are seeded with LoadDocuments as
 * JSON keyed by document path.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Storage;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Data;
using SelviVio.Core.Services.Server.Model.Enumerations;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Core.CoreWorld;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// ServerService over the Firebase stand-ins: sign-up, sign-in, the account, events, ids and
    /// server time.
    /// </summary>
    public class ServerTests
    {
        public ServerTests()
        {
            World.Clear();
            Boot();
            FirebaseAuth.ResetAll();
            FirebaseFirestore.ResetAll();
        }

        /// <summary>
        /// Asserts that creation succeeds. LogIn has the same default password, so a sign-up
        /// followed by a LogIn with defaults matches.
        /// </summary>
        private static void SignUp(string email, string password = "secret1")
            => Assert.Null(Outcome((ok, any, fail) => ServerService.CreateEmailPassword(email, password, ok, any, fail)));

        /// <summary>
        /// Returns the failure kind instead of asserting, so a test can expect either success
        /// (null) or one specific kind.
        /// </summary>
        private static ServerFailKind? LogIn(string email, string password = "secret1")
            => Outcome((ok, any, fail) => ServerService.LoginEmailPassword(email, password, ok, any, fail));

        [Fact]
        public void SignUpSignsTheNewUserInAndSendsTheVerificationEmail()
        {
            // Creating the account also signs the user in, so the verification email is sent
            // without a separate login.
            SignUp("ann@mail.example");
            Assert.True(ServerService.ExistAuthUser);

            Assert.Null(Outcome((ok, any, fail) => ServerService.SendEmailVerification(ok, any, fail)));
            // Sent emails are recorded as "kind:address" strings.
            Assert.Contains("verify:ann@mail.example", FirebaseAuth.SentEmails);
        }

        [Fact]
        public void LogInAfterSignOutAndAResetLinkIsSent()
        {
            SignUp("Bob@Mail.example");
            var uid = ServerService.AuthUserId;
            ServerService.SignOut();
            Assert.False(ServerService.ExistAuthUser);

            Assert.Null(LogIn("bob@mail.example"));
            Assert.Equal(uid, ServerService.AuthUserId);
            Assert.Equal("bob@mail.example", ServerService.AuthEmail);

            Assert.Null(Outcome((ok, any, fail) => ServerService.ResetPassword("bob@mail.example", ok, any, fail)));
            Assert.Contains("reset:Bob@Mail.example", FirebaseAuth.SentEmails);
        }

        [Fact]
        public void FailuresReachBothCallbacksAsTheirKinds()
        {
            SignUp("cy@mail.example");

            // Each failure reaches Outcome as its own ServerFailKind. This holds whether the
            // failure comes from Auth (address in use, wrong password, unknown user, invalid
            // email) or from Firestore.
            Assert.Equal(ServerFailKind.EmailAlreadyInUse, Outcome((ok, any, fail) => ServerService.CreateEmailPassword("cy@mail.example", "secret1", ok, any, fail)));
            Assert.Equal(ServerFailKind.WrongPassword, LogIn("cy@mail.example", "wrong1"));
            Assert.Equal(ServerFailKind.UserNotFound, LogIn("nobody@mail.example"));
            Assert.Equal(ServerFailKind.InvalidEmail, Outcome((ok, any, fail) => ServerService.ResetPassword("not an email", ok, any, fail)));
            // Signed in, but no account document yet: the user goes on to fill in the profile.
            Assert.Equal(ServerFailKind.ResultIsNull, Outcome((ok, any, fail) => ServerService.RequestAccount(ok, any, fail)));

            // SimulatedError makes the following Firestore requests fail with that error. The
            // error reaches the callbacks as the kind of the same name.
            FirebaseFirestore.SimulatedError = FirestoreError.Unavailable;
            Assert.Equal(ServerFailKind.Unavailable, Outcome((ok, any, fail) => ServerService.RequestAccount(ok, any, fail)));
            FirebaseFirestore.SimulatedError = FirestoreError.PermissionDenied;
            Assert.Equal(ServerFailKind.PermissionDenied, Outcome((ok, any, fail) => ServerService.UpdateAccount(ok, any, fail)));
        }

        [Fact]
        public void ACachedSessionReadsItsAccountAndEachSignInIsStamped()
        {
            SignUp("dee@mail.example");
            var uid = ServerService.AuthUserId;
            // Seeds the account document at accounts/{uid}. The doubled braces are the
            // interpolated string's escape for literal JSON braces.
            FirebaseFirestore.LoadDocuments($"{{\"accounts/{uid}\": {{\"Name\": \"Dee\", \"Company\": \"Acme\"}}}}");
            var initialized = false;

            // InitCachedUser completes asynchronously, so up to five frames are spent waiting for
            // its callback before the account is requested.
            ServerService.InitCachedUser(() => initialized = true);
            Assert.True(Host.FramesUntil(() => initialized, 5));
            Assert.Null(Outcome((ok, any, fail) => ServerService.RequestAccount(ok, any, fail)));

            Assert.Equal("Dee", ServerService.Account.Name);
            Assert.Equal("Acme", ServerService.Account.Company);
            // The sign-in stamp is stored per user under signInTimestamps as a Firestore
            // Timestamp.
            Assert.IsType<Timestamp>(Read($"signInTimestamps/{uid}")["Time"]);
        }

        [Fact]
        public void ProfileAndUploadedPhotoAreKeptInTheAccount()
        {
            // A fresh temp folder per run keeps the file checks from seeing earlier files. Storage
            // is reset at the end of the test.
            FirebaseStorage.Folder = Path.Combine(Path.GetTempPath(), "selvivio-core-tests", Guid.NewGuid().ToString("N"));
            SignUp("eve@mail.example");
            var uid = ServerService.AuthUserId;
            ServerService.Account.Name = "Eve";
            ServerService.Account.Position = "CTO";

            string url = null;
            var photo = new Texture2D(4, 4);
            // UploadAvatar hands the URL to its success callback. The lambda keeps the URL and
            // then signals success to Outcome.
            Assert.Null(Outcome((ok, any, fail) => ServerService.UploadAvatar(photo, u =>
            {
                url = u;
                ok();
            }, any, fail)));
            // The URL reaches the stored document only after it is copied into Account and
            // UpdateAccount is called.
            ServerService.Account.CustomPhotoUrl = url;
            Assert.Null(Outcome((ok, any, fail) => ServerService.UpdateAccount(ok, any, fail)));
            // This local change is overwritten by RequestAccount, which shows that the account is
            // reloaded from the stored document.
            ServerService.Account.Name = "changed locally";
            Assert.Null(Outcome((ok, any, fail) => ServerService.RequestAccount(ok, any, fail)));

            // The URL is a file URI under Folder/accounts/{uid}/avatar.png, and the file holds the
            // texture's PNG bytes.
            Assert.Equal(Path.Combine(FirebaseStorage.Folder, "accounts", uid, "avatar.png"), new Uri(url).LocalPath);
            Assert.Equal(photo.EncodeToPNG(), File.ReadAllBytes(new Uri(url).LocalPath));
            Assert.Equal("Eve", ServerService.Account.Name);
            Assert.Equal("CTO", Read($"accounts/{uid}")["Position"]);
            Assert.Equal(url, ServerService.Account.CustomPhotoUrl);
            FirebaseStorage.ResetAll();
        }

        [Fact]
        public void TheFacebookPhotoUrlIsTakenOnce()
        {
            SignUp("fay@mail.example");
            var uid = ServerService.AuthUserId;
            // Seeds the document that RequestPhotoFromFb reads for this user.
            FirebaseFirestore.LoadDocuments($"{{\"fbAvatarUrls/{uid}\": {{\"AvatarUrl\": \"https://graph.example/fay.png\"}}}}");
            string url = null;

            Assert.Null(Outcome((ok, any, fail) => ServerService.RequestPhotoFromFb(u =>
            {
                url = u;
                ok();
            }, any, fail)));
            // The first request deleted the document, as the Read below confirms. The second
            // request therefore finds nothing and reports ResultIsNull.
            Assert.Equal(ServerFailKind.ResultIsNull, Outcome((ok, any, fail) => ServerService.RequestPhotoFromFb(_ => ok(), any, fail)));

            Assert.Equal("https://graph.example/fay.png", url);
            Assert.Null(Read($"fbAvatarUrls/{uid}"));
            // The link carries the uid, the project name, the language and the user's name
            // form-encoded, so "Fay Lee" becomes Fay+Lee.
            Assert.Equal($"https://app-host.example/fbphoto.html?userid={uid}&dbname=YOUR_PROD_PROJECT_ID&lang=en&name=Fay+Lee",
                ServerService.GetAddPhotoFromFbUrl("Fay Lee", true));
        }

        [Fact]
        public void DeletingTheAccountRemovesItsDocumentAndItsSignIn()
        {
            SignUp("gus@mail.example");
            var uid = ServerService.AuthUserId;
            // Writes the account document first so that the deletion has a document to remove.
            Assert.Null(Outcome((ok, any, fail) => ServerService.UpdateAccount(ok, any, fail)));

            Assert.Null(Outcome((ok, any, fail) => ServerService.DeleteAccount(ok, any, fail)));

            Assert.Null(Read($"accounts/{uid}"));
            Assert.False(ServerService.ExistAuthUser);
            // Deletion removes the auth user too, so logging in afterwards reports UserNotFound.
            Assert.Equal(ServerFailKind.UserNotFound, LogIn("gus@mail.example"));
        }

        [Fact]
        public void ASignedOutOrDeletedAccountLeavesNoProfileToTheNextUser()
        {
            SignUp("jo@mail.example");
            ServerService.Account.Name = "Jo Fox";
            ServerService.SignOut();
            // After sign-out, the start-event data carries an empty user name, so the signed-out
            // profile does not reach the next session.
            Assert.Equal(string.Empty, ServerService.CreateStartEventData(new EventData())._userName);

            SignUp("kim@mail.example");
            // Kim's photo URL is set only locally. After Kim is deleted, Lu's freshly written
            // account stores an empty CustomPhotoUrl.
            ServerService.Account.CustomPhotoUrl = "https://photos.example/kim.png";
            Assert.Null(Outcome((ok, any, fail) => ServerService.DeleteAccount(ok, any, fail)));
            SignUp("lu@mail.example");
            Assert.Null(Outcome((ok, any, fail) => ServerService.UpdateAccount(ok, any, fail)));
            Assert.Equal(string.Empty, Read($"accounts/{ServerService.AuthUserId}")["CustomPhotoUrl"]);
        }

        /// <summary>
        /// Returns the event ids given to the success callback, sorted so that the order of the
        /// Firestore results does not matter.
        /// </summary>
        private static int[] AvailableEventIds()
        {
            int[] ids = null;
            Assert.Null(Outcome((ok, any, fail) => ServerService.RequestAvailableEvents(events =>
            {
                ids = events.Select(e => e.EventId).OrderBy(i => i).ToArray();
                ok();
            }, any, fail)));
            return ids;
        }

        [Fact]
        public void EventsListHoldsActualPublicEventsAndThePrivateOnesTheAccountIsInvitedTo()
        {
            // Mixed-case address. The invitations below are keyed by its lower-case form.
            SignUp("Hal@Mail.example");
            Assert.Null(Outcome((ok, any, fail) => ServerService.UpdateAccount(ok, any, fail)));
            // Five events: 1 is public and actual, 2 and 3 are private and actual, 4 is public and
            // not actual, 5 is private and not actual. The account is invited to 2 and 5.
            FirebaseFirestore.LoadDocuments(@"{
                ""events/1"": {""EventId"": 1, ""IsActual"": true, ""IsPrivate"": false},
                ""events/2"": {""EventId"": 2, ""IsActual"": true, ""IsPrivate"": true, ""ContentStepsAddress"": ""steps-2""},
                ""events/3"": {""EventId"": 3, ""IsActual"": true, ""IsPrivate"": true},
                ""events/4"": {""EventId"": 4, ""IsActual"": false, ""IsPrivate"": false},
                ""events/5"": {""EventId"": 5, ""IsActual"": false, ""IsPrivate"": true},
                ""accountsEvents/hal@mail.example/events/2"": {""EventId"": 2, ""SpecialName"": ""Dr Hal"", ""StartPlayerRolesMask"": 5},
                ""accountsEvents/hal@mail.example/events/5"": {""EventId"": 5}
            }");
            ServerService.Account.Name = "Hal";

            // Trace of the filter. Event 1 passes as public and actual, and 2 passes as private,
            // actual and invited. Event 3 fails for lack of an invitation, while 4 and 5 are not
            // actual, so 5's invitation does not help.
            Assert.Equal(new[] { 1, 2 }, AvailableEventIds());
            // The start data takes the invitation's special name and role mask in place of the
            // Account name "Hal". The email is the lower-case form.
            var start = ServerService.CreateStartEventData(new EventData { EventId = 2, ContentStepsAddress = "steps-2", IsPrivate = true });
            Assert.Equal("Dr Hal", start._userName);
            Assert.Equal(5, start._userPlayerRolesMask);
            Assert.Equal("hal@mail.example", start._userEmail);
            Assert.Equal("steps-2", start._contentStepsAddress);

            // A guest sees the public events only, with no profile's values.
            ServerService.SignOut();
            // As a guest, only public actual event 1 remains, and the invitation's special name is
            // not applied.
            Assert.Equal(new[] { 1 }, AvailableEventIds());
            Assert.Equal(string.Empty, ServerService.CreateStartEventData(new EventData { EventId = 2 })._userName);
        }

        private static int RequestUserId()
        {
            Assert.Null(Outcome((ok, any, fail) => ServerService.RequestUserId(ok, any, fail)));
            // The id is read back through the start-event data.
            return ServerService.CreateStartEventData(new EventData())._userId;
        }

        [Fact]
        public void UserIdIsReservedOnceForAnAccountAndOnlyLookedUpForAGuest()
        {
            SignUp("ida@mail.example");
            var uid = ServerService.AuthUserId;
            var values = LocalModel.GetOrInit<SpecialValuesData>();
            // Seeding the device's last id with a free value makes the account reserve exactly
            // that id. Both the map entry ids/user/map/{uid} and the marker ids/user/used/70001
            // are written.
            values.LastUserId = 70001;

            Assert.Equal(70001, RequestUserId());
            Assert.Equal(70001L, Read($"ids/user/map/{uid}")["Id"]);
            Assert.NotNull(Read("ids/user/used/70001"));

            // The account keeps its id whatever the device remembers.
            values.LastUserId = 70002;
            // The mapped id wins over the changed device value.
            Assert.Equal(70001, RequestUserId());

            // A guest gets a free id, which is not reserved; the taken one saved last is not reused.
            ServerService.SignOut();
            // 70001 is now marked as used, so the guest gets a different id. That id is saved back
            // as LastUserId but not marked as used in Firestore.
            values.LastUserId = 70001;
            var guestId = RequestUserId();
            Assert.NotEqual(70001, guestId);
            Assert.InRange(guestId, 32767, 2147483645);
            Assert.Equal(guestId, LocalModel.GetOrInit<SpecialValuesData>().LastUserId);
            Assert.Null(Read($"ids/user/used/{guestId}"));
        }

        [Fact]
        public void ServerTimeComesFromAServerStampWhoseDocumentIsThenRemoved()
        {
            // Stamps a server time document, reads it and removes it. Thirty frames give that
            // round trip time to finish.
            ServerService.RequestServerTime();
            Host.Frames(30);

            Assert.True(ServerService.WasServerTimeReceived);
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            // One second of frames has passed since the reading.
            Assert.InRange(ServerService.GetServerTime() - now, 0.5, 1.5);
            // The delta from a point ten seconds before now is those ten seconds plus the roughly
            // one second of frames, hence the range 10.5 to 11.5.
            Assert.InRange(ServerService.GetDeltaFromServerTime(now - 10), 10.5, 11.5);
            // No timestamps document is left behind.
            Assert.Equal(0, Count("timestamps"));
        }
    }
}
