// Stand-in for UniRate (the rate-this-app prompt): no store here; a prompt goes to the game's own dialog (OnPromptedForRating) when it set one; the answers sent to it are kept in PlayerPrefs.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    public enum Error { BundleIdDoesNotMatchAppStore, AppNotFoundOnAppStore, NotTheLatestVersion, NetworkError, AppStoreIDNotFound }

    public delegate void OnPromptedForRatingDelegate();
    public delegate void OnUniRateFaildDelegate(Error error);

    static UniRate s_instance;

    public static UniRate Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("UniRate");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<UniRate>();
            }
            return s_instance;
        }
    }

    public event OnPromptedForRatingDelegate OnPromptedForRating;
    public event OnUniRateFaildDelegate OnUniRateFaild;

    public bool RatingDelegateSet { get { return OnPromptedForRating != null; } }
    public bool ratedThisVersion { get { return Kept("UniRate.rated"); } set { Keep("UniRate.rated", value); } }
    public bool declinedAnyVersion { get { return Kept("UniRate.declined"); } set { Keep("UniRate.declined", value); } }
    public bool waitingByRemindLater { get { return Kept("UniRate.remind"); } set { Keep("UniRate.remind", value); } }

    static bool Kept(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
    static void Keep(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); PlayerPrefs.Save(); }

    public bool ShouldPromptForRating() { return false; }

    public void PromptIfNetworkAvailable()
    {
        if (OnPromptedForRating != null) OnPromptedForRating();
        else Debug.Log("[UniRate] no store here: no rating prompt");
    }

    public void OpenRatePage() { Debug.Log("[UniRate] no store here: the rate page is not opened"); }

    public void Reset()
    {
        ratedThisVersion = false;
        declinedAnyVersion = false;
        waitingByRemindLater = false;
    }

    // The prompt's answers, sent by SendMessage.
    void UniRateUserDeclinedPrompt() { declinedAnyVersion = true; waitingByRemindLater = false; }
    void UniRateUserWantToRate() { ratedThisVersion = true; waitingByRemindLater = false; OpenRatePage(); }
    void UniRateUserWantRemind() { waitingByRemindLater = true; }
}
