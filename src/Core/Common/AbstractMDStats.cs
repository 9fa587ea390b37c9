/*
 * Abstract base for stat holders: subclasses implement Reset and can call HardReset to empty the
 * shared statMap, or create it again if it is null.
 */
using BrataRen.Framework.Common;

namespace BrataRen.VelteNor {
    public abstract class AbstractMDStats : IMDStats {

        protected KeyValueContainer<string, object> statMap = new KeyValueContainer<string, object>();

        protected AbstractMDStats() {
        }

        public abstract void Reset();

        protected void HardReset() {
            if (statMap != null) { statMap.Clear(); } else { statMap = new KeyValueContainer<string, object>(); }
        }
    }
}
