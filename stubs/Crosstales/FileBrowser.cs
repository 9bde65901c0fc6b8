// Stand-in for Crosstales File Browser (Crosstales.FB.FileBrowser): there is no dialog.
// OpenSingleFile answers with the file the host has set, or with an empty string (the user
// cancelled) when none is set.
namespace Crosstales.FB
{
    public class FileBrowser
    {
        public static FileBrowser Instance { get; } = new FileBrowser();

        /// <summary>The host's part: the file that every open dialog answers with; null means the user cancels.</summary>
        public static string SelectedPathForTests { get; set; }

        public string OpenSingleFile(string title, string directory, string defaultName, params string[] extensions) =>
            SelectedPathForTests ?? string.Empty;
    }
}
