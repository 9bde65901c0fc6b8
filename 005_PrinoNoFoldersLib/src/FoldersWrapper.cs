/*
 * Gets a path string by calling native getDownloadsPath in the MacFolders library, with the public
 * method forwarding through a macOS-specific helper.
 */
using System.Runtime.InteropServices;

namespace PrinoNo.FoldersLib
{
    public static class FoldersWrapper
    {
        private const string DllNameOsx = "MacFolders";

        /// <summary>
        /// The string return is marshaled into a managed string, and .NET frees the native buffer
        /// with CoTaskMemFree.
        /// </summary>
        [DllImport(DllNameOsx, EntryPoint = "getDownloadsPath")]
        private static extern string getDownloadsPath();

        private static string GetDownloadsPathOsx()
        {
            return getDownloadsPath();
        }

        public static string GetDownloadsPath()
        {
            return GetDownloadsPathOsx();
        }
    }
}
