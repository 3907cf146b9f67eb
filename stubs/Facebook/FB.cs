// Stand-in for the Facebook SDK for Unity (Facebook.Unity), written from the game's calls; not
// Facebook's code. Signing in takes the profile in the JSON file that FACEBOOK_PROFILE names
// (id, name, first_name, last_name, email); without one the login is cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
    }

    public static class FB
    {
        private static Dictionary<string, object> profile;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return profile != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        /// <summary>
        /// The body is empty here, whereas the Facebook SDK's ActivateApp logs an app activation
        /// event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions argument is ignored and no login dialog is shown, unlike the SDK, which
        /// asks the user to grant these permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string path = Environment.GetEnvironmentVariable("FACEBOOK_PROFILE");
            profile = null;
            AccessToken.CurrentAccessToken = null;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                profile = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                    .ToDictionary(p => p.Key, p => (object)p.Value.ToString());
                AccessToken.CurrentAccessToken = new AccessToken() { UserId = (string)profile["id"] };
            }
            callback(new Result(profile == null ? null : new Dictionary<string, object>(), profile == null));
        }

        /// <summary>
        /// Answers "/me?fields=a,b" with just those fields of the signed-in profile.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (profile == null)
            {
                callback(new Result(null, false, "Not logged in"));
                return;
            }
            // Nothing is sent over the network and the HTTP method is ignored, whereas the SDK
            // sends the query to the Graph API.
            string[] fields = query.Substring(query.IndexOf("fields=") + 7).Split(',');
            callback(new Result(profile.Where(p => fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value), false));
        }

        private class Result : ILoginResult, IGraphResult
        {
            public Result(IDictionary<string, object> resultDictionary, bool cancelled, string error = null)
            {
                ResultDictionary = resultDictionary;
                Cancelled = cancelled;
                Error = error;
                RawResult = resultDictionary == null ? string.Empty : JsonSerializer.Serialize(resultDictionary);
            }

            public string Error { get; private set; }
            public bool Cancelled { get; private set; }
            public string RawResult { get; private set; }
            public IDictionary<string, object> ResultDictionary { get; private set; }
        }
    }
}
