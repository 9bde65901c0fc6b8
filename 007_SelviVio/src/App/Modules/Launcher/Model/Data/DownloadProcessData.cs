/*
 * Immutable pair of a URL and its success callback, held by LauncherModule so that a failed
 * download can restart unchanged.
 */
using System;
using UnityEngine.Networking;

namespace SelviVio.App.Modules.Launcher.Model.Data
{
    public class DownloadProcessData
    {
        public string Url { get; }
        public Action<DownloadHandler> OnSuccessData { get; }
        
        public DownloadProcessData(string url, Action<DownloadHandler> onSuccessData)
        {
            Url = url;
            OnSuccessData = onSuccessData;
        }
    }
}
