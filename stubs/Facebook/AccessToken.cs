// Stand-in for Facebook.Unity.AccessToken (the Facebook sign-in SDK): the token of whoever signed in (set by the game's
// FacebookService login), else nobody.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }

        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; }
        public string UserId { get; }
    }
}
