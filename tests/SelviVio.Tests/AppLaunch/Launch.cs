using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Storage;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Services.Content;
using SelviVio.Player;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>
    /// The player's first scene, started afresh for each test on fresh stand-in services, and a
    /// person's part in it: typed lines, what is shown, and what the services hold.
    /// </summary>
    internal static class Launch
    {
        /// <summary>The app under which ServerService keeps its Firebase services.</summary>
        private static FirebaseApp App => FirebaseApp.Create(null, "selviVio");

        public static FirebaseAuth Auth => FirebaseAuth.GetAuth(App);

        /// <summary>
        /// Starts a new run of the game: fresh services, then the first scene, run to the language
        /// screen and its first frames. settings: the launch settings file's text; null keeps the
        /// player's, an empty one leaves the CDN without the file.
        /// </summary>
        public static void Start(string settings = null)
        {
            Stop();
            Program.Start();
            if (settings != null)
                ServeSettings(settings);
            Host.FramesUntil(() => Shown() == "SelectLanguageScreen", 300);
            Host.Frames(10);
        }

        /// <summary>
        /// Ends the run: clears the world, the services with the player's data settings, a quit
        /// request, and the statics that the game sets up once a run and the next run would add to
        /// (ParentApp's handlers of the launching app's end and of a content failure, the screen
        /// resolutions, ContentService's walk through the steps).
        /// </summary>
        public static void Stop()
        {
            World.Clear();
            FirebaseAuth.ResetAll();
            FirebaseStorage.ResetAll();
            FirebaseFirestore.DataFile = null;
            FirebaseFirestore.ResetAll();
            UnityWebRequest.MapHost("cdn.example", null);
            typeof(Host).GetProperty(nameof(Host.QuitRequested)).SetValue(null, false);

            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(LaunchingApp).GetField(nameof(LaunchingApp.OnFinished), statics).SetValue(null, (Action)(() => { }));
            typeof(ContentService).GetField(nameof(ContentService.OnLoadingFail), statics).SetValue(null, (Action)(() => { }));
            ((IList)typeof(ResolutionsModule).GetField("Resolutions", statics).GetValue(null)).Clear();
            ((IList)typeof(ContentService).GetProperty("Steps", statics).GetValue(null)).Clear();
            foreach (var (property, value) in new (string, object)[]
                { ("LastSuccessSceneStep", 0), ("CurrentNonSceneStep", -1), ("TargetSceneStep", 0), ("NeedSceneCoroutine", false), ("NumFails", 0) })
                typeof(ContentService).GetProperty(property, statics).SetValue(null, value);
        }

        /// <summary>Has the CDN serve this settings file (none when empty).</summary>
        public static void ServeSettings(string settings)
        {
            var folder = Path.Combine(Path.GetTempPath(), "selvivio-applaunch-cdn");
            var file = Path.Combine(folder, "Settings", "ProdOSX");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Delete(file);
            if (settings.Length > 0)
                File.WriteAllText(file, settings);
            UnityWebRequest.MapHost("cdn.example", folder);
        }

        /// <summary>The shown screens and popups by type name, as ConsoleView lists them.</summary>
        public static string Shown() =>
            string.Join(", ", ConsoleView.Shown().Where(v => !(v is App.Screens.Common.BaseSubview) || v is App.Screens.Common.BasePopupSubview)
                .Select(v => v.GetType().Name));

        public static T Shown<T>() where T : MonoBehaviour => ConsoleView.Shown().OfType<T>().FirstOrDefault();

        /// <summary>Types each line, giving it the frames the player gives.</summary>
        public static void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Commands.Run(line);
                Host.Frames(10);
            }
        }

        /// <summary>The text that a control shows (its own or its first non-empty label's).</summary>
        public static string Text(object view, string field)
        {
            var control = (Component)view.Get(field);
            return control.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
                .Concat(control.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text))
                .FirstOrDefault(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>The message popup's text, or null when it is hidden.</summary>
        public static string Message =>
            BasicPopups.Message.gameObject.activeSelf ? Text(BasicPopups.Message, "_textContent") : null;

        /// <summary>The confirm popup's text, or null when it is hidden.</summary>
        public static string Confirm =>
            BasicPopups.Confirm.gameObject.activeSelf ? Text(BasicPopups.Confirm, "_textContent") : null;

        /// <summary>A Firestore document's fields, or null when it does not exist.</summary>
        public static Dictionary<string, object> Document(string path) =>
            FirebaseFirestore.GetInstance(App).Document(path).GetSnapshotAsync().Result.ToDictionary();

        /// <summary>A registered user, signed out, with an account document when a name is given.</summary>
        public static string Register(string email, string password, string name = null)
        {
            var user = Auth.CreateUserWithEmailAndPasswordAsync(email, password).Result;
            if (name != null)
                FirebaseFirestore.LoadDocuments($"{{\"accounts/{user.UserId}\": {{\"Name\": \"{name}\"}}}}");
            Auth.SignOut();
            Host.Frame();
            return user.UserId;
        }
    }
}
