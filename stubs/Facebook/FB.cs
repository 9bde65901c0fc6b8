// Stand-in for the Facebook Unity SDK (Facebook.Unity), a sign-in service reached through FB:
// no network and no Facebook app, so no account is on this device. Init answers at once; a login
// is cancelled and Graph API calls answer with an error, as for a user who is not signed in.
// Callbacks come on the main thread on a later frame, as the SDK's do.
using System;
using System.Collections.Generic;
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
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public Result(IDictionary<string, object> dictionary, string error)
        {
            ResultDictionary = dictionary;
            Error = error;
        }

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => false;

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
            var result = new Result(new Dictionary<string, object> { ["cancelled"] = true }, "not signed in");
            if (callback != null) Later(() => callback(result));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Init() has not been called.");
            var result = new Result(new Dictionary<string, object>
            {
                ["error"] = new Dictionary<string, object> { ["message"] = "An active access token must be used to query information about the current user." },
            }, "not signed in");
            if (callback != null) Later(() => callback(result));
        }

        private static void Later(Action action) => Host.MainThreadContext.Instance.Post(_ => action(), null);
    }
}
