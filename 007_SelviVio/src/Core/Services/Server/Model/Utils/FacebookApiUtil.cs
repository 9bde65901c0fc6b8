/*
 * Gets the profile picture URL of the logged-in Facebook user. It logs in with the public_profile
 * read permission when needed, and initializes the SDK first if it isn't ready. The Graph request
 * uses redirect=false so the reply is JSON with the link under data.url, and that link is passed
 * to onSuccess.
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace SelviVio.Core.Services.Server.Model.Utils
{
    internal static class FacebookApiUtil
    {
        private const string GetPictureRequest = "/me/picture?redirect=false&type=large";
        private const string Data = "data";
        private const string Url = "url";
        private static readonly List<string> Permissions = new()
        {
            "public_profile"
        };

        public static void GetProfilePicture(System.Action<string> onSuccess)
        {
            if (FB.IsLoggedIn)
            {
                GetProfilePictureCallback(onSuccess);
            }
            else
            {
                Login(result =>
                {
                    GetProfilePictureCallback(onSuccess);
                });
            }
        }

        private static void Login(System.Action<ILoginResult> onSuccess)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                // ActivateApp runs before the login prompt on both the ready path and the
                // just-initialized path.
                FB.LogInWithReadPermissions(Permissions, result => onSuccess.Invoke(result));
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    FB.LogInWithReadPermissions(Permissions, result => onSuccess.Invoke(result));
                });
            }
        }

        private static void GetProfilePictureCallback(System.Action<string> onSuccess)
        {
            FB.API(GetPictureRequest, HttpMethod.GET, result =>
            {
                // onSuccess is called only when the reply holds a data dictionary with a url key.
                // Otherwise nothing is called.
                if (result.ResultDictionary.ContainsKey(Data)
                    && result.ResultDictionary[Data] is IDictionary<string, object> data
                    && data.ContainsKey(Url))
                {
                    onSuccess.Invoke(data[Url] as string);
                }
            });
        }
    }
}
