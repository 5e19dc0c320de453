// Stand-in for the Facebook SDK for Unity (Facebook.Unity): logs in as the account the host or a test set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>The Facebook user the stand-in logs in as, and that "/me" answers with.</summary>
    public class FacebookStandInAccount
    {
        public string UserId;
        public string Name;
    }

    public enum HttpMethod { GET }

    public interface ILoginResult { }

    public interface IGraphResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public static class FB
    {
        /// <summary>
        /// The account the login dialog answers with (set by the host or a test).
        /// Null: the user has not chosen one, so the login callback is never called. Cleared on Engine.Resetting.
        /// </summary>
        public static FacebookStandInAccount StandInAccount;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        private static FacebookStandInAccount loggedInAccount;

        static FB()
        {
            Engine.Resetting += () =>
            {
                StandInAccount = null;
                IsInitialized = false;
                IsLoggedIn = false;
                loggedInAccount = null;
            };
        }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            RequireInit();
            Debug.Log("FB: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            RequireInit();
            if (StandInAccount == null)
            {
                Debug.Log("FB: login dialog open, no account chosen (none set)");
                return;
            }
            loggedInAccount = StandInAccount;
            IsLoggedIn = true;
            Debug.Log("FB: logged in as " + loggedInAccount.UserId + " (" + string.Join(",", permissions) + ")");
            if (callback != null) callback(new LoginResult());
        }

        /// <summary>Answers "/me" with the logged-in user's id and name; any other query, or no login, with an error.</summary>
        public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
        {
            RequireInit();
            var result = new GraphResult();
            if (IsLoggedIn && query == "/me")
            {
                result.ResultDictionary["id"] = loggedInAccount.UserId;
                result.ResultDictionary["name"] = loggedInAccount.Name;
            }
            else
            {
                result.ResultDictionary["error"] = IsLoggedIn ? "the stand-in answers only /me" : "not logged in";
            }
            Debug.Log("FB: API " + method + " " + query);
            if (callback != null) callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            RequireInit();
            Debug.Log("FB: app event " + logEvent);
        }

        private static void RequireInit()
        {
            // As in the SDK, calls before FB.Init fail.
            if (!IsInitialized) throw new NullReferenceException("Facebook object is not yet loaded. Did you call FB.Init()?");
        }

        private class LoginResult : ILoginResult { }

        private class GraphResult : IGraphResult
        {
            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        }
    }
}
