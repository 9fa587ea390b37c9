// The Facebook sign-in service: it starts the Facebook SDK (FB), which signs back in whoever was signed in on the device; a login
// goes through the SDK's login and succeeds when it answers with an access token, else fails; an app request goes through the
// SDK's app request, and one sent hands its recipients on.
using System;
using System.Linq;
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
            FB.Init();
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
            FB.LogInWithReadPermissions(new[] { "public_profile" }, result =>
            {
                if (result.AccessToken == null)
                {
                    if (i_onFail != null) i_onFail(false);
                    return;
                }
                if (i_onSuccess != null) i_onSuccess();
            });
        }

        public void Logout(Action i_onSuccess, Action i_onFail)
        {
            FB.LogOut();
            if (i_onSuccess != null) i_onSuccess();
        }

        public void SendAppRequest(string i_message, string[] i_to, object i_filters, string[] i_excludeIds, int? i_maxRecipients, Action<string[]> i_onSent, string i_title)
        {
            FB.AppRequest(i_message, i_to, i_filters as System.Collections.Generic.IEnumerable<object>, i_excludeIds, i_maxRecipients, null, i_title, result =>
            {
                if (string.IsNullOrEmpty(result.RequestID)) return;
                if (i_onSent != null) i_onSent(result.To == null ? null : result.To.ToArray());
            });
        }
    }
}
