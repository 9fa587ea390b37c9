/*
 * Holds a local-database key name and a compile-time update flag.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.Version
{
    public class GGAppVersionConsts {
        public const string LOCAL_DB_LIVE_APP_VERSION = "liveAppVersion";
        public const bool FORCE_UPDATE = false;
    }
}
