using System;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    /// <summary>
    ///     The Facebook sign-in service as the game uses it (LorraVex.GetFacebookAdapter()).
    /// </summary>
    public interface IFacebook
    {
        bool IsLoggedIn();

        FBUser GetMe();

        string GetCurrentAccessToken();

        void Login(Action i_onSuccess, Action<bool> i_onFail);

        void Logout(Action i_onSuccess, Action i_onFail);

        void SendAppRequest(string i_message, string[] i_to, object i_filters, string[] i_excludeIds, int? i_maxRecipients, Action<string[]> i_onSent, string i_title);
    }
}
