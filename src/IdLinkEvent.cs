/*
 * Sends an analytics link event for a Facebook, Nakama or GameSparks id only when the id differs
 * from the last one sent for that network. Each network's last id is kept in PlayerPrefs under its
 * own key.
 */
namespace BrataRen.VelteNor {
    using BrataRen.MergeDragons;

    public static class IdLinkEvent
    {
        
        private const string KEY_GAMESPARKS = "__id_link_gamesparks";
        private const string KEY_FACEBOOK = "__id_link_facebook";
        private const string KEY_NAKAMA = "__id_link_nakama";
        
        public static void LinkFacebook(string fbId) {
            if (string.IsNullOrEmpty(fbId)) { return; }
            // When nothing is stored yet, GetString returns the null default, which never equals a
            // non-empty id, so the first call always sends.
            string current = UnityEngine.PlayerPrefs.GetString(KEY_FACEBOOK, null);
            if (current == fbId) { return; }
            GGAnalyticsHelper.SendLinkIdEvent("facebook", fbId);
            // The id is stored only after SendLinkIdEvent returns, and Save flushes PlayerPrefs to
            // disk immediately.
            UnityEngine.PlayerPrefs.SetString(KEY_FACEBOOK, fbId);
            UnityEngine.PlayerPrefs.Save();
        }

        public static void LinkNakama(string nId) {
            if (string.IsNullOrEmpty(nId)) { return; }
            string current = UnityEngine.PlayerPrefs.GetString(KEY_NAKAMA, null);
            if (current == nId) { return; }
            GGAnalyticsHelper.SendLinkIdEvent("nakama", nId);
            UnityEngine.PlayerPrefs.SetString(KEY_NAKAMA, nId);
            UnityEngine.PlayerPrefs.Save();
        }

        public static void LinkGameSparks(string gsId) {
            if (string.IsNullOrEmpty(gsId)) { return; }
            string current = UnityEngine.PlayerPrefs.GetString(KEY_GAMESPARKS, null);
            if (current == gsId) { return; }
            GGAnalyticsHelper.SendLinkIdEvent("gamesparks", gsId);
            UnityEngine.PlayerPrefs.SetString(KEY_GAMESPARKS, gsId);
            UnityEngine.PlayerPrefs.Save();
        }
    }
}
