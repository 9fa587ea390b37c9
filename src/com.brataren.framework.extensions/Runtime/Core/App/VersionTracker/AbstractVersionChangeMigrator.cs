/*
 * Stores the from and to versions for a subclass and derives from them the key GGAppVersionTracker
 * uses to find that subclass. Subclasses supply the Backup, Migrate, Rollback and Destroy steps.
 */
namespace BrataRen.Framework.Core.App.VersionTracker {
    public abstract class AbstractVersionChangeMigrator : IVersionChangeMigrator {
        protected string fromVersion;
        protected string toVersion;

        public abstract void Backup();
        public abstract bool Migrate();
        public abstract void Rollback();
        public abstract void Destroy();


        /// <summary>
        /// Because this constructor is private, subclasses must pass both versions through the
        /// protected constructor.
        /// </summary>
        private AbstractVersionChangeMigrator(){
            
        }

        protected AbstractVersionChangeMigrator(string i_fromVersion, string i_toVersion) {
            fromVersion = i_fromVersion;
            toVersion   = i_toVersion;
        }
        
        public string FromVersion {
            get { return fromVersion; }
        }

        public string ToVersion {
            get { return toVersion; }
        }

        public string MigratorKey {
            get {
                // For example, "1.1.0" and "1.2.0" give "1.1.0_1.2.0", the same format the
                // tracker's getMigratorKey builds.
                return fromVersion + "_" + toVersion;
            }
        }
    }
}
