// Stand-in for Facebook.Unity.FB (the Facebook SDK's start, login and app requests): a login signs in the Facebook user the
// setting FACEBOOK_USER names (the access token is that user's id) and answers with the token; without the setting nobody signs
// in and the answer holds no token. As the SDK does on a device, it keeps the signed-in user's token in the data folder
// (<persistentDataPath>/FacebookAccessToken), brings it back when the SDK starts (Init) and forgets it at LogOut.
// An app request is sent (logged) as the signed-in user's, to the recipients it is given, and answered with its id and those
// recipients; with nobody signed in none is sent and the answer holds no request.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
        }

        class AppRequestResult : IAppRequestResult
        {
            public string RequestID { get; set; }
            public IEnumerable<string> To { get; set; }
        }

        static string TokenFile => Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookAccessToken");

        public static void Init()
        {
            string user = File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(user) ? null : new AccessToken(user, user);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(user) ? null : new AccessToken(user, user);
            if (AccessToken.CurrentAccessToken != null)
            {
                Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
                File.WriteAllText(TokenFile, user);
            }
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            if (File.Exists(TokenFile)) File.Delete(TokenFile);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            var result = new AppRequestResult();
            if (AccessToken.CurrentAccessToken != null)
            {
                result.RequestID = Guid.NewGuid().ToString("N");
                result.To = to;
                UnityEngine.Debug.Log("[Facebook] app request " + result.RequestID + " from " + AccessToken.CurrentAccessToken.UserId
                    + " to [" + (to == null ? "" : string.Join(", ", to)) + "]: " + message);
            }
            callback?.Invoke(result);
        }
    }
}
