// Stands in for the Facebook sign-in service: sign-in is outside this app, so nobody is signed in, a login fails and no request is sent.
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
            return null;
        }

        public void Login(Action i_onSuccess, Action<bool> i_onFail)
        {
            if (i_onFail != null) i_onFail(false);
        }

        public void Logout(Action i_onSuccess, Action i_onFail)
        {
            if (i_onSuccess != null) i_onSuccess();
        }

        public void SendAppRequest(string i_message, string[] i_to, object i_filters, string[] i_excludeIds, int? i_maxRecipients, Action<string[]> i_onSent, string i_title)
        {
        }
    }
}
