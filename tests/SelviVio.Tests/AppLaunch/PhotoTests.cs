/*
 * Tests the profile photo flow from a fresh sign-in to a stored avatar. Each test registers and
 * signs in a new user, clicks through to the add-photo subview, and then drives one photo source.
 * A chosen file is checked, cropped, uploaded and stored as a 128 x 128 avatar whose address sits
 * in the account document. The webcam path takes the camera frame. The Facebook path opens one
 * page, and after a seeded Firestore document and a focus event, it replaces the account's photo
 * address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Firestore;
using SelviVio.App.Screens.Launching.Profile;
using SelviVio.Core.Modules.Loadings;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>The profile photo from the webcam, a file or Facebook.</summary>
    public class PhotoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a cleared world.
        /// </summary>
        public PhotoTests() => World.Clear();

        /// <summary>
        /// xUnit calls Dispose after each test, even a failed one, so the launch started by the
        /// test is stopped before the next one runs.
        /// </summary>
        public void Dispose() => Launch.Stop();

        /// <summary>Starts signed in as a new user with a name and no photo, on the profile screen.</summary>
        private static string StartOnProfile(string email, string name)
        {
            Launch.Start();
            // The returned id is the account id, used later in document paths such as
            // accounts/{id} and in the Facebook page query.
            var id = Launch.Register(email, "secret1", name);
            Launch.Auth.SignInWithEmailAndPasswordAsync(email, "secret1").Wait();
            // Passes the language screen, backs out of the events screen to the profile flow, and
            // opens the add-photo subview; all three tests start from there.
            Launch.Run("click SelectLanguageScreen._buttonNext", "click EventsScreen._buttonBack", "click ProfilePhotoScreen._buttonAddPhoto");
            return id;
        }

        /// <summary>The uploaded avatar that the account's photo URL names.</summary>
        private static Texture2D Avatar(string id)
        {
            // CustomPhotoUrl holds a file URI; LocalPath turns it into a disk path whose bytes are
            // the uploaded image.
            var url = (string)Launch.Document("accounts/" + id)["CustomPhotoUrl"];
            // The 2 x 2 size is only a start; LoadImage resizes the texture to the decoded image,
            // which is why the tests can assert its width and height.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(new Uri(url).LocalPath));
            return texture;
        }

        [Fact]
        public void AChosenFileIsCheckedCroppedUploadedAndShown()
        {
            var id = StartOnProfile("ida@example.com", "Ida");
            // A GUID-named folder under the temp path keeps repeated runs from reading each
            // other's files.
            var folder = Path.Combine(Path.GetTempPath(), "applaunch-photo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var notImage = Path.Combine(folder, "notes.txt");
            // A text file with a .txt name must be refused before any crop popup appears.
            File.WriteAllText(notImage, "not an image");
            var image = new Texture2D(200, 100);
            // 200 x 100 gives 20000 pixels, all one red; a uniform colour makes the first avatar
            // pixel the same wherever the crop falls.
            image.SetPixels32(Enumerable.Repeat(new Color32(200, 10, 10, 255), 200 * 100).ToArray());
            var png = Path.Combine(folder, "photo.png");
            File.WriteAllBytes(png, image.EncodeToPNG());
            Launch.Run("file " + notImage, "click AddPhotoSubview._buttonChoose");
            Assert.Equal("Please choose a PNG or JPG image.", Launch.Message);

            // The message must be closed with its OK button before the next file is chosen; the
            // crop popup's OK then uploads.
            Launch.Run("click MessagePopupSubview._buttonOk", "file " + png, "click AddPhotoSubview._buttonChoose", "click CropTexturePopupSubview._buttonOk");

            var avatar = Avatar(id);
            // The 200 x 100 source comes out square at 128 x 128, so the crop and scale happen
            // before upload.
            Assert.Equal((128, 128), (avatar.width, avatar.height));
            Assert.Equal(new Color32(200, 10, 10, 255), avatar.GetPixels32()[0]);
            Assert.Equal("ProfilePhotoScreen", Launch.Shown());
            // A loadings entry keyed by "u" plus the account id is expected once the avatar is
            // uploaded.
            Assert.NotNull(LoadingsModule.GetBy("u" + id));
            var profile = Launch.Shown<ProfilePhotoScreen>();
            // The delete button becomes active only once the profile has a photo.
            Assert.True(((Component)profile.Get("_buttonDeletePhoto")).gameObject.activeSelf);
        }

        [Fact]
        public void AWebcamPhotoIsTakenFromTheCameraFrame()
        {
            var id = StartOnProfile("jo@example.com", "Jo");
            // Camera, shutter and crop OK are the whole webcam path; no file is involved.
            Launch.Run("click AddPhotoSubview._buttonCamera", "click WebCamPopupSubview._buttonMakePhoto", "click CropTexturePopupSubview._buttonOk");

            var avatar = Avatar(id);
            Assert.Equal((128, 128), (avatar.width, avatar.height));
            // The test expects the frame's first pixel to be opaque black.
            Assert.Equal(new Color32(0, 0, 0, 255), avatar.GetPixels32()[0]);
            Assert.Equal("ProfilePhotoScreen", Launch.Shown());
        }

        [Fact]
        public void TheFacebookPageIsOpenedAndItsPhotoIsTakenOnReturn()
        {
            var opened = new List<string>();
            // Keeping the delegate in a local lets the same instance be removed from the static
            // event.
            Action<string> open = opened.Add;
            Host.UrlOpened += open;
            string id;
            try
            {
                id = StartOnProfile("kim@example.com", "Kim Fb");
                Launch.Run("click AddPhotoSubview._buttonFb");
            }
            finally
            {
                // Removing the handler in finally keeps a failed step from leaving it on
                // Host.UrlOpened for later tests.
                Host.UrlOpened -= open;
            }

            // Exactly one page must be opened, and its query must carry the account id.
            Assert.StartsWith($"https://app-host.example/fbphoto.html?userid={id}&", Assert.Single(opened));
            Assert.Equal("ProfilePhotoScreen", Launch.Shown());

            // The JSON maps the document path fbAvatarUrls/{id} to its fields, which places the
            // avatar address where the app reads it.
            FirebaseFirestore.LoadDocuments($"{{\"fbAvatarUrls/{id}\": {{\"AvatarUrl\": \"http://graph.example/kim.jpg\"}}}}");
            // Regaining focus is what makes the app look up the seeded document; the ten frames
            // give that lookup time to finish.
            Host.SendApplicationFocus(true);
            Host.Frames(10);

            // The stored address uses https even though the seeded one uses http.
            Assert.Equal("https://graph.example/kim.jpg", Launch.Document("accounts/" + id)["CustomPhotoUrl"]);
        }
    }
}
