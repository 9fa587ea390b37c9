namespace BrataRen.Framework.Core.App.VersionTracker {
    // Moves the game's data from one app version to the next
    public interface IVersionChangeMigrator {
        string MigratorKey { get; }

        void Backup();
        bool Migrate();
        void Rollback();
        void Destroy();
    }
}
