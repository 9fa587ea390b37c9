// Stands in for the Facebook sign-in service: a login signs in the Facebook user the setting FACEBOOK_USER names (the access
// token is that user's id), else nobody and the login fails; no request is sent.
using System;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class FacebookService : AbstractService, IFacebook
    {
        public FacebookService() : base(null)
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public bool IsLoggedIn()
        {
            return AccessToken.CurrentAccessToken != null;
        }

        public FBUser GetMe()
        {
            return IsLoggedIn() ? new FBUser { Id = AccessToken.CurrentAccessToken.UserId } : null;
        }

        public string GetCurrentAccessToken()
        {
            return IsLoggedIn() ? AccessToken.CurrentAccessToken.TokenString : null;
        }

        public void Login(Action i_onSuccess, Action<bool> i_onFail)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            if (string.IsNullOrEmpty(user))
            {
                if (i_onFail != null) i_onFail(false);
                return;
            }
            AccessToken.CurrentAccessToken = new AccessToken(user, user);
            if (i_onSuccess != null) i_onSuccess();
        }

        public void Logout(Action i_onSuccess, Action i_onFail)
        {
            AccessToken.CurrentAccessToken = null;
            if (i_onSuccess != null) i_onSuccess();
        }

        public void SendAppRequest(string i_message, string[] i_to, object i_filters, string[] i_excludeIds, int? i_maxRecipients, Action<string[]> i_onSent, string i_title)
        {
        }
    }
}
