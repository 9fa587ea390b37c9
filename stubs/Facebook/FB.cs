// Stand-in for Facebook.Unity.FB (the Facebook SDK's login): a login signs in the Facebook user the setting FACEBOOK_USER
// names (the access token is that user's id) and answers with the token; without the setting nobody signs in and the answer
// holds no token. No request is sent.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(user) ? null : new AccessToken(user, user);
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
