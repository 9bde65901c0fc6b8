using System;
using System.IO;
using System.Runtime.CompilerServices;
using SelviVio.Player;

namespace SelviVio.Tests.Player
{
    /// <summary>What the tests' runs of the player keep goes to fresh folders, never to the player's data.</summary>
    internal static class FreshData
    {
        [ModuleInitializer]
        internal static void Point() => Environment.SetEnvironmentVariable(Program.KeptVariable, NewFolder());

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "selvivio-tests-" + Guid.NewGuid().ToString("N"));
    }
}
