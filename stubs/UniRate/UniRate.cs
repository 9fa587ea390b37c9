// Stand-in for UniRate (the rate-this-app prompt): it never prompts; the answers sent to it are kept.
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
    public bool ratedThisVersion { get; set; }
    public bool declinedAnyVersion { get; set; }
    public bool waitingByRemindLater { get; set; }

    public bool ShouldPromptForRating() { return false; }

    public void PromptIfNetworkAvailable() { Debug.Log("[UniRate] no store here: no rating prompt"); }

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
