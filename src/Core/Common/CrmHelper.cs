using Facebook.Unity;

/// <summary>
/// Values the CRM calls carry in their payload.
/// </summary>
public static class CrmHelper {

    public static object GetFacebookId() {
        AccessToken accessToken = AccessToken.CurrentAccessToken;
        return accessToken != null ? accessToken.UserId : null;
    }
}
