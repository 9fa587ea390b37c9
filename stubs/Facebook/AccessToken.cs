// Stand-in for Facebook.Unity.AccessToken (the Facebook sign-in SDK): nobody is signed in.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string UserId { get; }
    }
}
