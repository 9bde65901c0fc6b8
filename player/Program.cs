using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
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
        /// <summary>The frames a typed line is given to take effect.</summary>
        private const int FramesPerCommand = 10;

        public static int Main()
        {
            Start();
            Host.UrlOpened += url => Console.WriteLine($"[browser] {url}");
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
            Console.WriteLine(Host.QuitRequested ? "[quit]" : "[end of input]");
            return 0;
        }

        /// <summary>Points the services at the player's data and builds the first scene.</summary>
        public static void Start()
        {
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            UnityWebRequest.MapHost("cdn.example", Path.Combine(data, "cdn"));
            FirebaseFirestore.DataFile = Path.Combine(data, "firestore.json");
            FirebaseStorage.Folder = Path.Combine(Application.temporaryCachePath, "storage");

            Scenes.BuildFirst(data);
            Scenes.RegisterLater();
        }

        private static void Step()
        {
            Host.Frame();
            ConsoleView.PrintIfChanged();
        }
    }
}
