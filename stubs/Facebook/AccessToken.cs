// Stand-in for Facebook.Unity.AccessToken (the Facebook sign-in SDK): the token of whoever signed in (set by the SDK's
// login, FB), else nobody.
namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }
}
