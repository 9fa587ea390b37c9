/*
 * Declares a name-and-score value type and a leaderboard singleton that logs a deprecation error
 * on Awake.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGLeaderboardItemVO
    {
        public string Name;
        public string Score;
    }

    public class GGLeaderboardController : Singleton<GGLeaderboardController>
    {
        private void Awake()
        {
            UnityEngine.Debug.LogError("Competition events are deprecated!");
        }
        public static string PlayerName = string.Empty;
    }
}
