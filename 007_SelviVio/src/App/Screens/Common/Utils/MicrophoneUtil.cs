/*
 * Requests microphone permission. On refusal it runs onFail and then shows a confirm popup that
 * opens the microphone settings.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using PrinoNo.PermissionsLib;

namespace SelviVio.App.Screens.Common.Utils
{
    public static class MicrophoneUtil
    {
        public static void TryRequest(System.Action onSuccess = null, System.Action onFail = null)
        {
            PermissionsWrapper.RequestMicrophone(onSuccess, () =>
            {
                onFail?.Invoke();
                Confirm.Show("MicrophonePermission", PermissionsWrapper.OpenMicrophoneSettings);
            });
        }
    }
}
