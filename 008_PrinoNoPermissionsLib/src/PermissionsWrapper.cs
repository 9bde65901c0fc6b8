/*
 * Asks a native macOS plugin for microphone access and reports the outcome through one of two
 * caller callbacks. RequestMicrophone wraps each callback so that it is handed to
 * ThreadHelper.ExecuteOnMain. RequestMicrophoneOsx then reads the plugin's status code. It either
 * answers at once or starts a native request whose answer arrives later through a stored delegate.
 * OpenMicrophoneSettings opens the system privacy pane through Unity's URL handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Components.Helpers;

namespace PrinoNo.PermissionsLib
{
    public static class PermissionsWrapper
    {
        private const string MicSettingsOsx = "x-apple.systempreferences:com.apple.preference.security?Privacy_Microphone";
        private const string DllNameOsx = "MacMic";

        [System.Runtime.InteropServices.DllImport(DllNameOsx, EntryPoint = "getMicAuthorizationStatus")]
        private static extern int getMicAuthorizationStatus();

        [System.Runtime.InteropServices.DllImport(DllNameOsx, EntryPoint = "requestMicAuthorization")]
        private static extern void requestMicAuthorization(RequestMicHandler handler);
        private delegate void RequestMicHandler(bool granted);

        // Holds the handlers passed to the plugin so they stay alive until the native callbacks run.
        private static readonly List<RequestMicHandler> RequestMicHandlers = new List<RequestMicHandler>();
        
        private static void RequestMicrophoneOsx(System.Action onSuccess, System.Action onFail)
        {
            // At most one of onSuccess or onFail runs for each call. Codes 1 and 2 and any
            // unlisted code fail at once, and 3 succeeds at once. Only 0 defers the choice to the
            // plugin's callback.
            switch(getMicAuthorizationStatus())
            {
                case 0:
                {
                    // The plugin's granted flag picks which callback runs, and the ?. calls let
                    // either callback be null.
                    RequestMicHandler handler = (granted) =>
                    {
                        if (granted)
                        {
                            onSuccess?.Invoke();
                            return;
                        }

                        onFail?.Invoke();
                    };
                    RequestMicHandlers.Add(handler);
                    // The handler is already in the list before this call, so it stays referenced
                    // even if the plugin answers straight away.
                    requestMicAuthorization(handler);
                    break;
                }
                case 1:
                case 2:
                {
                    onFail?.Invoke();
                    break;
                }
                case 3:
                {
                    onSuccess?.Invoke();
                    break;
                }
                default:
                {
                    onFail?.Invoke();
                    break;
                }
            }
        }

        private static void OpenMicrophoneSettingsOsx()
        {
            // Application.OpenURL passes this x-apple.systempreferences URL to macOS, which opens
            // the microphone privacy settings.
            Application.OpenURL(MicSettingsOsx);
        }

        public static void RequestMicrophone(Action onSuccess, Action onFail)
        {
            // Both the immediate and the deferred outcomes pass through these wrappers, so callers
            // get the same ExecuteOnMain path either way.
            RequestMicrophoneOsx(() =>
            {
                ThreadHelper.ExecuteOnMain(onSuccess);
            }, () =>
            {
                ThreadHelper.ExecuteOnMain(onFail);
            });
        }
        
        public static void OpenMicrophoneSettings()
        {
            OpenMicrophoneSettingsOsx();
        }

        public static void RequestExternalStorageWrite()
        {
        }
    }
}
