// Stand-in for the Facebook Unity SDK (Facebook.Unity), a sign-in service reached through FB:
// no network and no Facebook app. Init answers at once; login succeeds only for the account that
// the host has put on the "device" (SignInForTests), otherwise it is cancelled; Graph API calls
// answer with that account's data when logged in, else with an error. Callbacks come on the
// main thread on a later frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }
    }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public Result(IDictionary<string, object> dictionary, string error = null, bool cancelled = false, AccessToken token = null)
        {
            ResultDictionary = dictionary ?? new Dictionary<string, object>();
            Error = error;
            Cancelled = cancelled;
            AccessToken = token;
            RawResult = JsonSerializer.Serialize(ResultDictionary);
        }

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public AccessToken AccessToken { get; }
    }

    public static class FB
    {
        private static string _deviceUserId;
        private static IDictionary<string, object> _deviceGraphResult;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// The host's part: puts an account on the device that the next login signs in with, and
        /// the Graph API answer (ResultDictionary) for it. A null userId removes the account and logs out.
        /// </summary>
        public static void SignInForTests(string userId, IDictionary<string, object> graphResult)
        {
            _deviceUserId = userId;
            _deviceGraphResult = graphResult;
            if (userId == null) LogOut();
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) Later(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Init() has not been called.");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Init() has not been called.");
            Result result;
            if (_deviceUserId == null)
            {
                result = new Result(new Dictionary<string, object> { ["cancelled"] = true }, "not signed in", true);
            }
            else
            {
                var token = new AccessToken(Guid.NewGuid().ToString("N"), _deviceUserId, DateTime.UtcNow.AddDays(60),
                    permissions ?? Enumerable.Empty<string>());
                AccessToken.CurrentAccessToken = token;
                result = new Result(new Dictionary<string, object>
                {
                    ["user_id"] = token.UserId,
                    ["access_token"] = token.TokenString,
                    ["permissions"] = string.Join(",", token.Permissions),
                }, token: token);
            }
            if (callback != null) Later(() => callback(result));
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Init() has not been called.");
            var result = IsLoggedIn
                ? new Result(_deviceGraphResult != null ? new Dictionary<string, object>(_deviceGraphResult) : null)
                : new Result(new Dictionary<string, object>
                {
                    ["error"] = new Dictionary<string, object> { ["message"] = "An active access token must be used to query information about the current user." },
                }, "not signed in");
            if (callback != null) Later(() => callback(result));
        }

        private static void Later(Action action) => Host.MainThreadContext.Instance.Post(_ => action(), null);
    }
}
