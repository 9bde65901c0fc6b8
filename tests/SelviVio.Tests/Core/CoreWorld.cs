using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Firebase.Firestore;
using SelviVio.Core.Services.Server.Model.Enumerations;
using UnityEngine;
using Xunit;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// What the Core tests share: the boot that ParentApp does once per run, the server's side of
    /// Firestore, and the outcome of a ServerService call.
    /// </summary>
    internal static class CoreWorld
    {
        /// <summary>
        /// ServerService.Init and CommunicationSystem.Init add handlers, so they run once a process;
        /// ChatTests' static constructor does them, and is run here instead of a second time.
        /// </summary>
        public static void Boot() => RuntimeHelpers.RunClassConstructor(typeof(Chat.ChatTests).TypeHandle);

        /// <summary>The stored fields of a document, null when it does not exist.</summary>
        public static Dictionary<string, object> Read(string path)
            => FirebaseFirestore.DefaultInstance.Document(path).GetSnapshotAsync().Result.ToDictionary();

        public static int Count(string collectionPath)
            => FirebaseFirestore.DefaultInstance.Collection(collectionPath).GetSnapshotAsync().Result.Count;

        /// <summary>
        /// Runs frames until the call answers: null on success, else its fail kind (onAnyFail must
        /// have come first).
        /// </summary>
        public static ServerFailKind? Outcome(Action<Action, Action, Action<ServerFailKind>> call)
        {
            var anyFail = false;
            var done = false;
            ServerFailKind? kind = null;
            call(() => done = true, () => anyFail = true, k =>
            {
                Assert.True(anyFail);
                kind = k;
                done = true;
            });
            Assert.True(Host.FramesUntil(() => done, 10));
            return kind;
        }
    }
}
