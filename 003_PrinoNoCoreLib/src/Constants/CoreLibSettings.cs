using PrinoNo.CoreLib.Enumerations;

namespace PrinoNo.CoreLib.Constants
{
    /// <summary>
    /// The kind of this build; release builds are Prod.
    /// </summary>
    public static class CoreLibSettings
    {
        public const BuildKind CurrentBuildKind = BuildKind.Prod;

        public static string BuildKindText => CurrentBuildKind.ToString();
    }
}
