/*
 * Records each version change of the app as a JSON history under one persistency key, and runs a
 * matching migrator when the version string changes. Init builds migratorMap once from a list that
 * was placed in the Context. Track calls Init if needed, then loads or creates the tracking data,
 * adds an UPDATE record when the app version differs from the last tracked one, saves it, and runs
 * the migrator keyed "from_to". The migrator runs Backup, then Migrate, then Rollback if Migrate
 * fails, then always Destroy. Each step catches and logs its exceptions, so none of them leaves
 * runMigrator.
 */
using System.Collections.Generic;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.App
{
	/// <summary>
	/// Used to keep track version changes of the game and running required logic in cases of version updates of the game.
	/// Should run in early stage of initialization in framework life cycle.
	/// </summary>
	public static class GGAppVersionTracker
	{
		private static readonly LogWriter logger      = GGLogger.GetLogWriter(typeof(GGAppVersionTracker), false);

		/// <summary>
		/// The tracking data is stored under this key.
		/// </summary>
		private const           string    PERSISTENCY__CORE_APP_VERSION_TRACK_DATA = "sttg/coreapp/versiontrackdata";
		
		/// <summary>
		/// The fields below are static and shared across all calls. Because initialized makes Init
		/// run only once, a migrator list placed in the Context later is never read.
		/// </summary>
		private static          bool                                  initialized = false;
		private static          IPersistencyService                   persistencyService;
		private static          Dictionary<string, IVersionChangeMigrator> migratorMap;

		/// <summary>
		/// TrackData stays null until Track has run.
		/// </summary>
		public static           VersionTrackData                      TrackData { get; private set; }

		/// <summary>
		/// These are the "from" values of the first record, and the fallback values when the last
		/// record cannot be found.
		/// </summary>
		public const string EMPTY_VERSION = "0.0.0";
		public const int    EMPTY_BUILD_NUMBER = 0;

		public static void Init() {
			if (!initialized){
				persistencyService = ServiceLocator.Instance.GetService<IPersistencyService>();

				// A missing entry, a list of some other type (the `as` cast gives null) and an
				// empty list all end in an empty map. In those cases runMigrator finds nothing and
				// skips.
				if (Context.Context.GetInstance().ContainsData("ctx/coreapp", "versionchangemigratormap")){
					List<IVersionChangeMigrator> migratorList       = Context.Context.GetInstance().GetData("ctx/coreapp", "versionchangemigratormap") as List<IVersionChangeMigrator>;
					if (migratorList != null && migratorList.Count > 0){
						migratorMap = new Dictionary<string, IVersionChangeMigrator>();
						foreach (IVersionChangeMigrator migrator in migratorList){
							if(migrator != null){
								// Entries are keyed by MigratorKey. Null entries are skipped, and
								// when two migrators share a key, the later one in the list
								// replaces the earlier.
								migratorMap[migrator.MigratorKey] = migrator;
							}
						}
					}else{
						migratorMap = new Dictionary<string, IVersionChangeMigrator>();
					}
				}else{
					migratorMap = new Dictionary<string, IVersionChangeMigrator>();
				}

				initialized = true;
			}
		}
		
		public static void Track() {
			if (!initialized){
				Init();
			}
			
			string                       versionTrackStr          = persistencyService.GetString(
				PERSISTENCY__CORE_APP_VERSION_TRACK_DATA,
				null
			);

			if (string.IsNullOrEmpty(versionTrackStr)){
				// no previous tracking data found, create one
				logger.Info("No tracking data found, creating a new one.");
				// The first record gets Index 1. It is marked FRESH on a first install; otherwise
				// it is marked UPDATE.
				VersionChangeRecord record = new VersionChangeRecord{
					Action          = ServiceLocator.Instance.GetService<IUserService>().IsFirstInstall() ? EnumAction.FRESH : EnumAction.UPDATE,
					Timestamp       = TimeUtils.GetEpochTimestamp().ToString(),
					FromBuildNumber = EMPTY_BUILD_NUMBER,
					FromVersion     = EMPTY_VERSION,
					ToBuildNumber   = GGApp.AppBuildNumber,
					ToVersion       = GGApp.AppVersion,
					Index           = 1
				};
				
				VersionTrackData trackData    = new VersionTrackData{
					CurrentIndex            = 1,	
					LastTrackedBuildNumber  = GGApp.AppBuildNumber,
					LastTrackedVersion      = GGApp.AppVersion,
					VersionChangeHistory    = new List<VersionChangeRecord>{ record }
				};
				
				versionTrackStr         = JsonConvert.SerializeObject(trackData);
				persistencyService.SetString(
					PERSISTENCY__CORE_APP_VERSION_TRACK_DATA,
					versionTrackStr,
					true
				);
				
				TrackData               = trackData;

				logger.Info("Version change tracked: " + JsonConvert.SerializeObject(record));

				// Run migrator in case of app update
				if (record.Action == EnumAction.UPDATE){
					// On the first tracking of an update, the migrator key is built from "0.0.0".
					// For example, AppVersion "1.2.0" gives the key "0.0.0_1.2.0".
					runMigrator(record.FromVersion, record.ToVersion);
				}
			}else{
				// tracking data exists, update info
				TrackData = JsonConvert.DeserializeObject<VersionTrackData>(versionTrackStr);

				// Only the version string is compared. A change from 1.2.0(45) to 1.2.0(46) is
				// reported as not detected, and no record is added.
				if (TrackData.LastTrackedVersion != GGApp.AppVersion){
					VersionChangeRecord lastTrackRecord = null;
					// Finds the record whose Index equals CurrentIndex. If none matches, the new
					// record starts from 0.0.0 build 0 and takes CurrentIndex + 1.
					foreach (VersionChangeRecord record in TrackData.VersionChangeHistory){
						if (TrackData.CurrentIndex == record.Index){
							lastTrackRecord = record;
							break;
						}
					}
					
					// For example, if the last record has Index 2 and "1.1.0" build 30, and the
					// app is now "1.2.0" build 45, the new record has Index 3, goes from 1.1.0(30)
					// to 1.2.0(45), and uses migrator key "1.1.0_1.2.0".
					VersionChangeRecord newRecord          = new VersionChangeRecord{
						Action          = EnumAction.UPDATE,
						Timestamp       = TimeUtils.GetEpochTimestamp().ToString(),
						FromBuildNumber = lastTrackRecord == null ? EMPTY_BUILD_NUMBER : lastTrackRecord.ToBuildNumber,
						FromVersion     = lastTrackRecord == null ? EMPTY_VERSION       : lastTrackRecord.ToVersion,
						ToBuildNumber   = GGApp.AppBuildNumber,
						ToVersion       = GGApp.AppVersion,
						Index           = lastTrackRecord == null ? TrackData.CurrentIndex + 1 : lastTrackRecord.Index + 1
					};
					
					// The new version is saved before the migrator runs. The next launch therefore
					// sees no change, and the migrator does not run again, whatever its result
					// was.
					TrackData.VersionChangeHistory.Add(newRecord);
					TrackData.CurrentIndex = newRecord.Index;
					TrackData.LastTrackedVersion = newRecord.ToVersion;
					TrackData.LastTrackedBuildNumber = newRecord.ToBuildNumber;
					
					versionTrackStr = JsonConvert.SerializeObject(TrackData);
					
					persistencyService.SetString(
						PERSISTENCY__CORE_APP_VERSION_TRACK_DATA,
						versionTrackStr,
						true
					);
					
					logger.Info("Version change tracked: " + JsonConvert.SerializeObject(newRecord));

					// Run migrator
					runMigrator(newRecord.FromVersion, newRecord.ToVersion);
				}else{
					logger.Info("Version change is not detected, skipping tracking action [lastTracked:" + getVersionStr(TrackData.LastTrackedVersion, TrackData.LastTrackedBuildNumber) + "| current:" + getVersionStr(GGApp.AppVersion, GGApp.AppBuildNumber) + "]");
				}
			}
		}


		/// <summary>
		/// For example, "1.2.0" and 45 give "1.2.0(45)".
		/// </summary>
		private static string getVersionStr(string i_versionNumber, int i_buildNumber){
			return i_versionNumber + "(" + i_buildNumber + ")";
		}

		/// <summary>
		/// This must build the same "from_to" format as AbstractVersionChangeMigrator.MigratorKey,
		/// or the lookups in runMigrator never find a migrator.
		/// </summary>
		private static string getMigratorKey(string i_fromVersion, string i_toVersion){
			return i_fromVersion + "_" + i_toVersion;
		}
		
		/// <summary>
		/// Returns true only when a migrator is found and its Migrate call returns true. Track does
		/// not use the result.
		/// </summary>
		private static bool runMigrator(string i_fromVersion, string i_toVersion){
			bool ret = false;
			// A null or empty version skips everything. "0.0.0" is not empty, so a first-tracking
			// update still looks up a migrator.
			if(!string.IsNullOrEmpty(i_fromVersion) && !string.IsNullOrEmpty(i_toVersion)){
				logger.Info("Trying to run migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion);

				IVersionChangeMigrator migrator     = null;
				string                 migratorKey  = getMigratorKey(i_fromVersion, i_toVersion);
				if (migratorMap.ContainsKey(migratorKey)){
					migrator = migratorMap[migratorKey];
				}

				if (migrator != null){
					// A failed Backup is only logged; Migrate still runs after it.
					try{
						logger.Info("Running BACKUP operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
						migrator.Backup();
					}catch(System.Exception e){
						logger.Critical("An exception occured during migrator backup execution with key \"" + migratorKey + "\"!!! [" + migrator.GetType().Name + "]" + "\n\tException: " + e);
					}

					try
					{
						logger.Info("Running MIGRATE operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
						ret = migrator.Migrate();
						// A false result is turned into an exception so that it takes the same
						// Rollback path as a thrown exception.
						if (!ret){
							throw new System.Exception("Migrate operation reported failure");
						}
					}catch(System.Exception e){
						logger.Critical("An exception occured during migrator MIGRATE execution with key \"" + migratorKey + "\"!!! [" + migrator.GetType().Name + "]" + "\n\tException: " + e);

						// Rollback runs only after Migrate failed, and in that case ret stays
						// false.
						try
						{
							logger.Info("Running ROLLBACK operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
							migrator.Rollback();
						}catch(System.Exception e2){
							logger.Critical("An exception occured during migrator ROLLBACK execution with key \"" + migratorKey + "\"!!! [" + migrator.GetType().Name + "]" + "\n\tException: " + e2);
						}
					}finally{
						logger.Info("Execution completed for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
						// This runs from the finally block, so Destroy is called whether or not
						// Migrate succeeded. Its own exception is logged and is not thrown.
						try{
							logger.Info("Running DESTROY operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
							migrator.Destroy();
						}catch(System.Exception e){
							logger.Critical("An exception occured during migrator DESTROY execution with key \"" + i_fromVersion + "_" + i_toVersion + "\"!!! [" + migrator.GetType().Name + "]" + "\n\tException: " + e);
						}
					}
				}else{
					logger.Info("Cannot find migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + ", so skipping it.");
				}
			}

			return ret;
		}
		
    }
}
