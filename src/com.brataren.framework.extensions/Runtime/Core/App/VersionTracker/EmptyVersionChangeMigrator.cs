namespace BrataRen.Framework.Core.App.VersionTracker {
    /// <summary>
    /// Registering it for a key makes the tracker run the full cycle, which always ends in success,
    /// so Rollback is never reached.
    /// </summary>
    public class EmptyVersionChangeMigrator : AbstractVersionChangeMigrator {
        public EmptyVersionChangeMigrator(string i_fromVersion, string i_toVersion) : base(i_fromVersion, i_toVersion) {
        }

        public override void Backup() {
            // Intentionally left blank
        }

        public override bool Migrate() {
            return true;                // Always means success
        }

        public override void Rollback() {
            // Intentionally left blank
        }

        public override void Destroy() {
            // Intentionally left blank
        }
    }
}
