// Stand-in for Crosstales File Browser (Crosstales.FB.FileBrowser): there is no dialog. The host
// gives the files that the next open dialogs answer with, in order, as a person picks them;
// OpenSingleFile with no answer given is cancelled (an empty string).
using System.Collections.Generic;

namespace Crosstales.FB
{
    public class FileBrowser
    {
        private static readonly Queue<string> Answers = new Queue<string>();

        public static FileBrowser Instance { get; } = new FileBrowser();

        /// <summary>The host's part: the file that the next open dialog answers with.</summary>
        public static void Answer(string path) => Answers.Enqueue(path);

        public string OpenSingleFile(string title, string directory, string defaultName, params string[] extensions) =>
            Answers.Count > 0 ? Answers.Dequeue() : string.Empty;
    }
}
