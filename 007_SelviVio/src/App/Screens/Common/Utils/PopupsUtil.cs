/*
 * Opens the webcam popup when at least one camera device is listed. Otherwise it shows a message
 * asking the user to connect one.
 */
using System;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;

namespace SelviVio.App.Screens.Common.Utils
{
    public static class PopupsUtil
    {
        public static void ShowWebCamIfCan(Action<Texture2D> onPhoto)
        {
            if (WebCamTexture.devices.Length > 0)
            {
                WebCam.Show(onPhoto);
            }
            else
            {
                Message.Show("wcm.ConnectCamera", "cmn.Ok");
            }
        }
    }
}
