using System;
using System.IO;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.FoldersLib;
using UnityEngine;

namespace SelviVio.Core.Constants
{
    /// <summary>
    /// On macOS every output folder is the downloads folder. Elsewhere each kind gets its own
    /// subfolder of Desktop/selviVio, for example Desktop/selviVio/Photo.
    /// </summary>
    public static class Paths
	{
        private const string Video = "Video";
        private const string Photo = "Photo";
        private const string Cards = "Cards";

        /// <summary>
        /// Resolved once when the class is first used.
        /// </summary>
        private static readonly string DesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        private static readonly string SelviVioDesktopPath = Path.Combine(DesktopPath, "selviVio");
        
        public static string SelviVioVideoPath => ApplicationUtil.IsOsxCompilationPlatform ? FoldersWrapper.GetDownloadsPath() : Path.Combine(SelviVioDesktopPath, Video);
        public static string SelviVioPhotoPath => ApplicationUtil.IsOsxCompilationPlatform ? FoldersWrapper.GetDownloadsPath() : Path.Combine(SelviVioDesktopPath, Photo);
        public static string SelviVioCardsPath => ApplicationUtil.IsOsxCompilationPlatform ? FoldersWrapper.GetDownloadsPath() : Path.Combine(SelviVioDesktopPath, Cards);
    }
}
