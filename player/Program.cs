using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.Networking;

namespace SelviVio.Player
{
    /// <summary>
    /// Does the Unity player's part: builds the first scene, registers the later ones for the
    /// Addressables stand-in, then runs frames until Application.Quit, taking typed lines.
    /// </summary>
    public static class Program
    {
        /// <summary>The environment variable that names another folder for what the player keeps between runs.</summary>
        public const string KeptVariable = "SELVIVIO_PLAYER_DATA";

        /// <summary>The frames a typed line is given to take effect.</summary>
        private const int FramesPerCommand = 10;

        public static int Main()
        {
            Start();
            Host.UrlOpened += OpenPage;
            Console.WriteLine("Commands: " + Commands.Help);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!Host.QuitRequested && !lines.IsCompleted)
            {
                if (lines.TryTake(out var line, (int)(Host.FrameDuration * 1000)))
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        Commands.Run(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                    for (var i = 0; i < FramesPerCommand && !Host.QuitRequested; i++) Step();
                }
                else
                {
                    Step();
                }
            }
            PlayerPrefs.Save();
            Console.WriteLine(Host.QuitRequested ? "[quit]" : "[end of input]");
            return 0;
        }

        /// <summary>
        /// Points the services at the player's data and at what earlier runs kept (preferences,
        /// signed-in users, documents and stored files, in data/kept or the folder that
        /// SELVIVIO_PLAYER_DATA names), as on a machine with the real services, and builds the
        /// first scene.
        /// </summary>
        public static void Start()
        {
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            var kept = Environment.GetEnvironmentVariable(KeptVariable) is { Length: > 0 } folder ? folder : Path.Combine(data, "kept");
            Application.DataRoot = kept;
            PlayerPrefs.DataFile = Path.Combine(kept, "prefs.json");
            FirebaseAuth.DataFile = Path.Combine(kept, "auth.json");
            UnityWebRequest.MapHost("cdn.example", Path.Combine(data, "cdn"));
            FirebaseFirestore.DataFile = Path.Combine(data, "firestore.json");
            FirebaseFirestore.SaveFile = Path.Combine(kept, "firestore.json");
            FirebaseStorage.Folder = Path.Combine(kept, "storage");

            Scenes.BuildFirst(data);
            Scenes.RegisterLater(data);
        }

        /// <summary>
        /// The browser that an opened page goes to. The Facebook photo page does what the outside
        /// page does once the person has logged in there: it writes the person's picture, here one
        /// that the CDN serves, as fbAvatarUrls/{userid}.
        /// </summary>
        private static void OpenPage(string url)
        {
            Console.WriteLine($"[browser] {url}");
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.AbsolutePath.EndsWith("/fbphoto.html", StringComparison.Ordinal)) return;
            var user = uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).First(p => p[0] == "userid")[1];
            FirebaseFirestore.DefaultInstance.Document("fbAvatarUrls/" + user)
                .SetAsync(new Dictionary<string, object> { ["AvatarUrl"] = "https://cdn.example/fb/photo.png" });
            Console.WriteLine($"[browser] fbphoto.html wrote fbAvatarUrls/{user}");
        }

        /// <summary>Runs frames for that long in real time, as the idle frames run, so real-time delays pass too.</summary>
        internal static void RunFor(float seconds)
        {
            var clock = Stopwatch.StartNew();
            for (var i = 1; i <= (int)(seconds / Host.FrameDuration) && !Host.QuitRequested; i++)
            {
                Step();
                var ahead = (long)(i * Host.FrameDuration * 1000) - clock.ElapsedMilliseconds;
                if (ahead > 0) Thread.Sleep((int)ahead);
            }
        }

        private static void Step()
        {
            Host.Frame();
            Commands.Tick();
            ConsoleView.PrintIfChanged();
        }
    }
}
