/*
 * Drives the launching scene through a cached session, sign-up, log-in, profile editing, photo and
 * account deletion, and the policy link. Launch starts each run, types command lines, and reads
 * the shown screens, the popup texts and Firestore documents. Launch.Start always runs before
 * Register, because Start first calls Stop, and Stop resets auth and Firestore. A user registered
 * earlier would be gone. Sent emails are read from FirebaseAuth.SentEmails, where each entry is a
 * kind prefix followed by the address.
 */
using System;
using Firebase.Auth;
using SelviVio.App.Screens.Launching.LogIn;
using SelviVio.App.Screens.Launching.Profile;
using SelviVio.App.Screens.Launching.SignUp;
using SelviVio.Core.Services.Server;
using ICODES.STUDIO.WWebView;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>The cached session, sign-up, log-in, the profile and its end.</summary>
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// Every test starts with an empty world.
        /// </summary>
        public AccountTests() => World.Clear();

        /// <summary>
        /// Stop resets the auth, storage and Firestore services, the CDN mapping and the launch
        /// statics, so the next test gets a fresh run.
        /// </summary>
        public void Dispose() => Launch.Stop();

        [Fact]
        public void ACachedSessionGoesToTheEventsOrToTheProfileFormWhenTheAccountHasNoName()
        {
            Launch.Start();
            Launch.Register("cached-named@example.com", "secret1", "Cora Named");
            // Register leaves the user signed out. Signing in here, before the language screen's
            // Next, is what gives the app a cached session.
            Launch.Auth.SignInWithEmailAndPasswordAsync("cached-named@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext");

            Assert.Equal("EventsScreen", Launch.Shown());

            // The second Start wipes the first account. The new one is registered without a name,
            // so it has no account document and is routed to the profile form.
            Launch.Start();
            Launch.Register("cached-new@example.com", "secret1");
            Launch.Auth.SignInWithEmailAndPasswordAsync("cached-new@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext");

            Assert.Equal("EditInfoScreen", Launch.Shown());
        }

        [Fact]
        public void SignUpTakesAValidatedGeneratedPasswordAndSendsTheVerificationEmail()
        {
            Launch.Start();
            // The password comes from the generate button, and the policy toggle is left off.
            Launch.Run(
                "click SelectLanguageScreen._buttonNext",
                "click WelcomeScreen._buttonSignUp",
                "type SignUpEmailPassScreen._inputFieldEmail bo@example.com",
                "click SignUpEmailPassScreen._buttonGeneratePass",
                "click SignUpEmailPassScreen._buttonNext");
            var screen = Launch.Shown<SignUpEmailPassScreen>();
            // The generated password is read from the field so it can be used to sign in at the
            // end.
            var password = ((TMP_InputField)screen.Get("_inputFieldPass")).text;

            Assert.Equal("Please accept the privacy policy.", Launch.Message);
            // A Standard content type means the generated password is shown as plain text rather
            // than masked.
            Assert.Equal(TMP_InputField.ContentType.Standard, ((TMP_InputField)screen.Get("_inputFieldPass")).contentType);
            // No user exists yet while the policy is refused.
            Assert.Null(Launch.Auth.CurrentUser);

            Launch.Run("click MessagePopupSubview._buttonOk", "on SignUpEmailPassScreen._togglePolicy", "click SignUpEmailPassScreen._buttonNext");

            Assert.Equal("SignUpConfirmEmailScreen", Launch.Shown());
            Assert.Equal("We sent a link to bo@example.com.", Launch.Text(Launch.Shown<SignUpConfirmEmailScreen>(), "_textLocalizer"));
            Assert.Contains("verify:bo@example.com", FirebaseAuth.SentEmails);
            // Signing out and back in with the generated password shows that the account was
            // created with that password.
            Launch.Auth.SignOut();
            Assert.Equal("bo@example.com", Launch.Auth.SignInWithEmailAndPasswordAsync("bo@example.com", password).Result.Email);
        }

        [Fact]
        public void LogInTellsAWrongPasswordSendsAResetLinkAndThenLogsIn()
        {
            Launch.Start();
            Launch.Register("cy@example.com", "secret1", "Cy Lo");
            Launch.Run(
                "click SelectLanguageScreen._buttonNext",
                "click WelcomeScreen._buttonLogIn",
                "type LogInScreen._inputFieldEmail cy@example.com",
                "type LogInScreen._inputFieldPass wrong12",
                "click LogInScreen._buttonNext");

            Assert.Equal("Wrong password. Please try again.", Launch.Message);

            // The message is dismissed before the reset button is clicked, since the popup is
            // still open.
            Launch.Run("click MessagePopupSubview._buttonOk", "click LogInScreen._buttonResetPass");

            Assert.Contains("reset:cy@example.com", FirebaseAuth.SentEmails);
            Assert.Equal("We sent a link to cy@example.com.", Launch.Message);

            // The registered password still signs in after the reset link; sending the link did
            // not change it.
            Launch.Run("click MessagePopupSubview._buttonOk", "type LogInScreen._inputFieldPass secret1", "click LogInScreen._buttonNext");

            Assert.Equal("EventsScreen", Launch.Shown());
            // The name comes from the account document that Register wrote.
            Assert.Equal("Cy Lo", ServerService.Account.Name);
        }

        [Fact]
        public void AnUnknownEmailOffersSignUpAndARegisteredOneOffersLogInWithTheTypedValues()
        {
            Launch.Start();
            Launch.Register("dan@example.com", "secret1", "Dan Ro");
            // The typed address is not the registered one, so log-in offers sign-up.
            Launch.Run(
                "click SelectLanguageScreen._buttonNext",
                "click WelcomeScreen._buttonLogIn",
                "type LogInScreen._inputFieldEmail dana@example.com",
                "type LogInScreen._inputFieldPass secret2",
                "click LogInScreen._buttonNext");

            Assert.Equal("dana@example.com is not registered. Sign up?", Launch.Confirm);

            Launch.Run("click ConfirmPopupSubview._buttonYes");

            Assert.Equal("SignUpEmailPassScreen", Launch.Shown());
            // The typed address is carried over to the sign-up form.
            Assert.Equal("dana@example.com", ((TMP_InputField)Launch.Shown<SignUpEmailPassScreen>().Get("_inputFieldEmail")).text);

            Launch.Run(
                "type SignUpEmailPassScreen._inputFieldEmail dan@example.com",
                "type SignUpEmailPassScreen._inputFieldPass secret1",
                "on SignUpEmailPassScreen._togglePolicy",
                "click SignUpEmailPassScreen._buttonNext");

            Assert.Equal("dan@example.com is already registered. Log in?", Launch.Confirm);

            // Next on the log-in screen succeeds without any typing, so both the address and the
            // password typed on the sign-up form were carried over.
            Launch.Run("click ConfirmPopupSubview._buttonYes", "click LogInScreen._buttonNext");

            Assert.Equal("EventsScreen", Launch.Shown());
            Assert.Equal("Dan Ro", ServerService.Account.Name);
        }

        [Fact]
        public void TheProfileFormNeedsANameAndSavesTheAccount()
        {
            Launch.Start();
            var id = Launch.Register("eve@example.com", "secret1", "Eve Old");
            Launch.Auth.SignInWithEmailAndPasswordAsync("eve@example.com", "secret1").Wait();
            // The name is typed as a single space, and the form treats that as empty.
            Launch.Run(
                "click SelectLanguageScreen._buttonNext",
                "click EventsScreen._buttonBack",
                "click ProfilePhotoScreen._buttonEditInfo",
                "type EditInfoScreen._inputFieldName  ",
                "click EditInfoScreen._buttonNext");

            Assert.Equal("Please enter your name.", Launch.Message);

            Launch.Run(
                "click MessagePopupSubview._buttonOk",
                "type EditInfoScreen._inputFieldName Eve New",
                "type EditInfoScreen._inputFieldPosition Host",
                "type EditInfoScreen._inputFieldCompany Prino",
                "click EditInfoScreen._buttonNext");

            var account = Launch.Document("accounts/" + id);
            Assert.Equal(("Eve New", "Host", "Prino"), (account["Name"], account["Position"], account["Company"]));
            var profile = Launch.Shown<ProfilePhotoScreen>();
            Assert.Equal("Eve New", Launch.Text(profile, "_textName"));
            // The info line joins the position and the company with ", ".
            Assert.Equal("Host, Prino", Launch.Text(profile, "_textInfo"));
        }

        [Fact]
        public void TheProfileDeletesThePhotoAndTheAccountOrSignsOut()
        {
            Launch.Start();
            var id = Launch.Register("fay@example.com", "secret1", "Fay");
            // This document replaces the plain one from Register and adds a custom photo URL, so
            // the profile shows a photo.
            Firebase.Firestore.FirebaseFirestore.LoadDocuments(
                $"{{\"accounts/{id}\": {{\"Name\": \"Fay\", \"CustomPhotoUrl\": \"https://cdn.example/fb/photo.png\"}}}}");
            Launch.Auth.SignInWithEmailAndPasswordAsync("fay@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext", "click EventsScreen._buttonBack");
            // The photo's object is captured now so its visibility can be checked after the
            // deletion.
            var photo = ((Component)Launch.Shown<ProfilePhotoScreen>().Get("_loadingHelper").Get("_rawImageFitterPhoto")).gameObject;
            Assert.True(photo.activeInHierarchy);
            Launch.Run("click ProfilePhotoScreen._buttonDeletePhoto");

            Assert.Equal("Delete your photo?", Launch.Confirm);

            Launch.Run("click ConfirmPopupSubview._buttonYes");
            var profile = Launch.Shown<ProfilePhotoScreen>();

            // Deleting the photo sets the URL field to an empty string; the field is not removed.
            Assert.Equal("", Launch.Document("accounts/" + id)["CustomPhotoUrl"]);
            Assert.True(((Component)profile.Get("_buttonAddPhoto")).gameObject.activeSelf);
            Assert.False(((Component)profile.Get("_buttonDeletePhoto")).gameObject.activeSelf);
            Assert.False(photo.activeInHierarchy);

            Launch.Run("click ProfilePhotoScreen._buttonDeleteAccount", "click ConfirmPopupSubview._buttonYes");

            Assert.Equal("Your account was deleted.", Launch.Message);
            // Deleting the account removes its document entirely, so Document returns null.
            Assert.Null(Launch.Document("accounts/" + id));
            Launch.Run("click MessagePopupSubview._buttonOk");
            Assert.Equal("WelcomeScreen", Launch.Shown());

            // A fresh run checks the other path: Back on the profile signs the user out and
            // returns to the welcome screen.
            Launch.Start();
            Launch.Register("gil@example.com", "secret1", "Gil");
            Launch.Auth.SignInWithEmailAndPasswordAsync("gil@example.com", "secret1").Wait();
            Launch.Run("click SelectLanguageScreen._buttonNext", "click EventsScreen._buttonBack", "click ProfilePhotoScreen._buttonBack");

            Assert.Equal("WelcomeScreen", Launch.Shown());
            Assert.Null(Launch.Auth.CurrentUser);
        }

        [Fact]
        public void ATapOnThePolicyLinkOpensItsPageInTheAppBrowserAndATapBesideItNothing()
        {
            Launch.Start();
            Launch.Run("click SelectLanguageScreen._buttonNext", "click WelcomeScreen._buttonSignUp");
            var toggle = (Component)Launch.Shown<SignUpEmailPassScreen>().Get("_togglePolicy");
            var label = toggle.GetComponentInChildren<TextMeshProUGUI>();
            // Ten pixels a character, twenty a line: "policy" starts the second line's second cell.
            var top = label.rectTransform.rect;
            // Offsets are measured from the label's top-left corner, with y growing downward (yMax
            // - y). They are then turned into a world position for the click event.
            void Tap(float x, float y) => ExecuteEvents.Execute<IPointerClickHandler>(label.gameObject,
                new PointerEventData(EventSystem.current) { position = label.rectTransform.TransformPoint(new Vector3(top.xMin + x, top.yMax - y)) },
                (h, d) => h.OnPointerClick((PointerEventData)d));

            // At (45, 10) the tap lands in the first line's fifth cell, which lies outside the
            // link, so no browser appears.
            Tap(45, 10);
            // Two frames give a browser time to appear if one was opened.
            Host.Frames(2);
            Assert.Null(Object.FindObjectOfType<WWebView>());

            // At (35, 30) the tap lands in the second line's fourth cell, inside "policy", which
            // spans from the second cell onward.
            Tap(35, 30);
            Host.Frames(2);
            Assert.Equal("https://pages.example/privacy", Object.FindObjectOfType<WWebView>().Url);
        }
    }
}
