/*
 * Saves and loads the game's data files under string keys. Each call goes either to the sync
 * manager (SQLite-backed game state with asynchronous flushes) or to the older local binary files,
 * depending on GGSyncManager.IsEnabled. The typed Save/Load pairs all funnel into the private
 * Save, Load and ClearGameData, which convert between IBinarySerialization objects and sync
 * objects; after a successful flush, Save queues the written keys for cloud upload. Cloud uploads
 * drain cloudManager's pending list in rounds (core files first, then the camp, then other
 * levels), gzip-compressing and Base64-encoding each file's JSON. Migration reads all legacy
 * binary files, converts them to sync objects and writes them in one synchronous action. The
 * static cloudManager and localManager are used without null checks and must be set before any
 * call reaches them.
 */
namespace BrataRen.MergeDragons
{
    using Fabric.Crashlytics;
    using global::BrataRen.Framework.SceneAttach;
    using global::BrataRen.Framework.Services.SQLite;
    using global::BrataRen.MergeDragons.BrataRen.Friends;
    using global::BrataRen.MergeDragons.Saving;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Unity.IO.Compression;
    using UnityEngine;

    public static class GGSaveLoad
    {
        //--------------------------------------------------------------------------
        //	CONSTANTS
        //--------------------------------------------------------------------------
        public const string OBJECT_STATES = "_ObjectDefState";
        /// <summary>
        /// These keys serve both as sync manager file names and as legacy binary file names. Level
        /// files use the bare level ID instead, and level stats use the ID plus "_stats".
        /// </summary>
        public const string MONSTERS = "_ownedMonsters";
        public const string METRICS = "_InnerMetrics";
        public const string HOME_STATS = "_homeStats";
        public const string BRING_HOME = "_BringHome";
        public const string WORLD_MAP = "_WorldMap";
        public const string PLAYER = "_playerData";
        public const string SETTINGS = "_Settings";
        public const string TUTORIAL = "Tutorial";
        public const string EGG_BANK = "EggBank";
        public const string PURCHASE_HISTORY = "PurchaseHistory";
        public const string DRAGON_BOOK = "DragonBook";
        public const string CLOUD_STATE = "CloudState";

        /// <summary>
        /// Keys that CloudSave and CloudSaveAll drop before uploading; the static constructor fills
        /// it with CLOUD_STATE only, so cloud bookkeeping is never uploaded.
        /// </summary>
        static readonly HashSet<string> excludeFromCloud;
        /// <summary>
        /// Files written with every SaveEssentials, SaveLevel and SaveCamp; each entry must have a
        /// matching saveAccessors entry, or GetEssentialSaveObjects throws KeyNotFoundException.
        /// </summary>
        static readonly string[] essentialFiles;
        /// <summary>
        /// Holds essentialFiles plus WORLD_MAP, HOME_STATS, BRING_HOME and DRAGON_BOOK. If any of
        /// these is pending, GetCloudPendingData uploads only these before anything else;
        /// CloudSaveAll also uses them for its full upload.
        /// </summary>
        static readonly string[] coreFiles;
        /// <summary>
        /// Maps each essential key to a factory that builds a fresh save object from current game
        /// state at the moment of saving.
        /// </summary>
        static readonly Dictionary<string, Func<IBinarySerialization>> saveAccessors;
        /// <summary>
        /// Key-to-type table that GetDataType uses during migration; it holds the same twelve keys
        /// as coreFiles, and every other key falls back to the level types.
        /// </summary>
        static readonly Dictionary<string, Type> dataTypes;

        //--------------------------------------------------------------------------
        //	MEMBERS
        //--------------------------------------------------------------------------
        public static GGCloudSaveManager cloudManager;
        /// <summary>
        /// Handles the legacy binary files; it is used whenever the sync manager is disabled, and
        /// during migration.
        /// </summary>
        public static GGLocalSaveManager localManager;

        //--------------------------------------------------------------------------
        //	PUBLIC METHODS
        //--------------------------------------------------------------------------

        public static bool IsMigrated()
        {
            // Migration counts as done once the SQLite-backed sync manager holds any data; the
            // cast assumes the instance is GGSyncManagerSQLite and throws InvalidCastException
            // otherwise.
            return !((GGSyncManagerSQLite)GGSyncManager.Instance).IsEmpty();
        }

        public static bool HasDbFile()
        {
            try
            {
                // Any exception while resolving or checking the path is logged and reported as "no
                // file" rather than thrown.
                return File.Exists(SqliteUtilities.GetPathToDatabaseFile("md_db"));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Get count of local binary files
        /// </summary>
        /// <returns>File count or -1 if an error occured</returns>
        public static int GetBinaryFileCount()
        {
            try
            {
                // The -1 return in the catch lets callers tell a failed count apart from a real
                // count of zero.
                return localManager.GetBinaryFileCount();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return -1;
            }
        }

        /// <summary>
        /// Runs the one-time move from binary files into the sync manager. callback(true) means the
        /// caller can continue on the database, including when there was nothing to move;
        /// callback(false) means migration failed and the database file was removed.
        /// </summary>
        public static void MigrateAllSaveFilesToSyncManager(Action<bool> callback)
        {
            Dictionary<string, byte[]> saveData;

            try
            {
                // A missing save directory throws before anything is read, so it is handled
                // separately from an empty result.
                saveData = localManager.LoadAllBinaryData();
            }
            // this exception is thrown when file path is not valid
            // delete directory
            catch (DirectoryNotFoundException)
            {
                GGAnalyticsHelper.SendSaveEvent("no_directory");
                // Clears the save directory and reports success, so the player proceeds as a new
                // user.
                GGSaveDirectory.Clear();
                callback(true);
                return;
            }

            // No binary files to migrate. Player is already migrated
            if (saveData == null || saveData.Count == 0)
            {
                GGAnalyticsHelper.SendSaveEvent("no_binary");
                Globals.RecordLog("[MIGRATE] No binary files to migrate. Player is already migrated or this is a new user.");
                callback(true);
                return;
            }

            // Binaries are deleted only after the database write succeeded. On failure the
            // database file is deleted and the binaries stay, so a later call finds the same files
            // and tries again from a clean database.
            MigrateSaveDataToSyncManager(saveData, result =>
            {
                if (result == true)
                {
                    Globals.RecordLog("[MIGRATE] Migrated save files to local database.");
                    localManager.DeleteAllBinaryFiles();
                }
                else
                {
                    GGAnalyticsHelper.SendSaveEvent("delete_db");
                    Globals.RecordException("MigrationSaveFail", "Failed to migrate save files! Local binary files will be preserved for now. Error=" + GGSyncManager.Instance.ErrorCode);
                    SqliteUtilities.DeleteDatabaseFile("md_db");
                }
                callback(result);
            });
        }

        private static void MigrateSaveDataToSyncManager(Dictionary<string, byte[]> saveData, Action<bool> callback)
        {
            // Every file is converted before anything is written, so a total conversion failure
            // leaves the database untouched.
            var syncDict = DeserializeSaveDataIntoSyncObjects(saveData);
            if (syncDict == null || syncDict.Count == 0)
            {
                GGAnalyticsHelper.SendSaveEvent("syncdata_fail");
                Globals.RecordException("MigrationSerializeFail", "We found binary save files but they all failed to deserialize. That's probably bad. Treat this as a new user.");
                // When binary files exist but none could be read, they are deleted and the player
                // is treated as new; callback(true) keeps startup going instead of retrying
                // unreadable data.
                localManager.DeleteAllBinaryFiles();
                callback(true);
                return;
            }
            SaveAllSyncObjects(syncDict, callback);
        }

        /// <summary>
        /// Writes every entry as a full file replacement in a single synchronous action. Flush runs
        /// only if applying that action succeeded; otherwise the callback gets false and nothing is
        /// flushed.
        /// </summary>
        public static void SaveAllSyncObjects(Dictionary<string, GGSyncObject> syncData, Action<bool> callback)
        {
            var action = new GGSyncAction(SyncType.Synchronous);
            foreach (var kvp in syncData)
                action.Add(new SyncAction_ReplaceFile(kvp.Key, kvp.Value));

            // Overwrite all data that we are deserializing.
            if (GGSyncManager.Instance.ApplyActionToGameState(action) == false)
            {
                Globals.RecordLog("Failed to apply sync data to game state");
                GGAnalyticsHelper.SendSaveEvent("apply_fail");
                callback(false);
                return;
            }
            // successfully applied
            GGSyncManager.Instance.Flush(callback);
        }

        /// <summary>
        /// Converts raw binary files into sync objects keyed by file name. Files that are skipped
        /// or fail to read are logged and left out, so the result can be smaller than the input, or
        /// empty.
        /// </summary>
        public static Dictionary<string, GGSyncObject> DeserializeSaveDataIntoSyncObjects(Dictionary<string, byte[]> saveData)
        {
            var syncDict = new Dictionary<string, GGSyncObject>(saveData.Count);
            foreach (var kvp in saveData)
            {
                // if file_name is Level_Home_homeStats then we throw this 
                //  file away and let LevelDataManager do its thing (since it always does a save on load)
                if (kvp.Key == "Level_Home_homeStats")
                    continue;

                // Picks the type from the file name: "_playerData" maps to SaveData_PlayerData
                // through dataTypes, "Level_3_stats" maps to SaveData_LevelStats by its suffix,
                // and "Level_3" maps to SaveData_Level.
                var dataType = GetDataType(kvp.Key);
                if (dataType == null)
                {
                    Globals.RecordException("MigrationInvalidSave", "Invalid save file: " + kvp.Key);
                    continue;
                }
                // The type must also implement ISyncObject; otherwise the "as" cast yields null
                // and the file is logged as a failure.
                var obj = Deserialize(kvp.Value, dataType) as ISyncObject;
                if (obj != null)
                    syncDict.Add(kvp.Key, obj.Export());
                else
                    Globals.RecordException("MigrationSerializeFail", "Failed to deserialize: " + kvp.Key);
            }
            return syncDict;
        }

        /// <summary>
        /// Creates the instance by reflection, so the type needs a public parameterless
        /// constructor. Any exception from construction or from Read is recorded and turned into a
        /// null result.
        /// </summary>
        static object Deserialize(byte[] bytes, Type type)
        {
            try
            {
                using (var reader = new GGBinaryReader(bytes))
                {
                    var obj = Activator.CreateInstance(type) as IBinarySerialization;
                    if (obj == null)
                    {
                        Globals.RecordException("MigrationCastFail", "Failed to cast type " + type + " to IBinarySerialization");
                        return null;
                    }
                    obj.Read(reader);
                    return obj;
                }
            }
            catch (Exception e)
            {
                Globals.RecordException(e);
                return null;
            }
        }

        /// <summary>
        /// The dictionary lookup comes first so that fixed keys win over the suffix rule; any name
        /// not in the table and not ending in "_stats" is treated as a level.
        /// </summary>
        static Type GetDataType(string name)
        {
            if (dataTypes.ContainsKey(name))
                return dataTypes[name];

            if (name.EndsWith("_stats"))
                return typeof(SaveData_LevelStats);

            return typeof(SaveData_Level);
        }

        /// <summary>
        /// Records the files as pending with cloudManager first, so they are uploaded later even
        /// when saving is not allowed now. The callback is invoked only when there is nothing to
        /// upload or when an upload is attempted.
        /// </summary>
        public static void CloudSave(IEnumerable<string> filenames, Action<bool> callback)
        {
            // removing files from cloud saves if they are not needed. Add the dictionary above if need to.
            var toUpload = filenames.Except(excludeFromCloud).ToArray();
            if (toUpload.Length == 0)
            {
                Debug.Log("[Save] Nothing to upload to cloud");
                callback?.Invoke(true);
                return;
            }

            cloudManager.SetPending(toUpload);
            if (cloudManager.CanSave())
            {
                Debug.Log("[Save] Will try doing cloud save for " + toUpload.Length + " files.");
                // Uploads go through the pending list rather than through toUpload, so files left
                // pending by earlier calls go along in the same rounds.
                CloudSavePending(callback);
            }
            else
            {
                // Do cloudSave when potentially allowed (they become allowed after claiming an egg, etc.).
                Debug.Log("[Save] Cannot do cloud save right now.");
            }
        }

        /// <summary>
        /// Uploads core files and the camp as one full save, then marks every stored file pending
        /// so later partial rounds send the rest. For stored files {_playerData, Level_Home,
        /// Level_3}, the full save carries _playerData and Level_Home, and all three are marked
        /// pending.
        /// </summary>
        public static void CloudSaveAll(Action<bool> callback = null)
        {
            if (cloudManager.CanSave())
            {
                Debug.Log("[Save] Saving all save data to cloud.");

                var fileList = GGSyncManager.Instance.GetFilenames().Except(excludeFromCloud).ToArray();

                var jsonFiles = new List<string>(coreFiles);
                jsonFiles.Add("Level_Home"); //camp file name
                // Intersect keeps only names that actually exist in the sync manager, so missing
                // core files are simply not sent.
                var excludeNonCamps = fileList.Intersect(jsonFiles);
                var jsonList = new Dictionary<string, string>();

                // Compress the all save data before saving to cloud
                foreach (var filename in excludeNonCamps)
                {
                    var syncdata = GGSyncManager.Instance.GetGameState(filename);
                    var compressed = Compress(syncdata.WriteToJson());

                    // All files are compressed before the pending list is touched, so a
                    // compression failure returns false and leaves the pending state as it was.
                    if (compressed == null)
                    {
                        Globals.RecordException("CloudSaveCompressFail", "Cloud save failed to compress file: " + filename);
                        callback?.Invoke(false);
                        return;
                    }

                    jsonList.Add(filename, compressed);
                }

                // The pending list is reset to exactly the current file list, which drops stale
                // entries for files that no longer exist.
                cloudManager.ClearPendingAll();
                cloudManager.SetPending(fileList);
                cloudManager.Save(jsonList, isPartial: false, callback: success =>
                {
                    if (success)
                    {
                        //Because jsonlist is different to filelist. Call CloudSavePending to resolve discrepancy.
                        CloudSavePending(callback: callback);
                    }
                    else
                    {
                        callback?.Invoke(false);
                    }
                });


            }
            else
            {
                // Do cloudSave when potentially allowed (they become allowed after claiming an egg, etc.).
                Debug.Log("[Save] Cannot do cloud save all right now.");
            }
        }

        /// <summary>
        /// Encodes the string as UTF-8, gzips it and returns Base64 text; it returns null on any
        /// exception, which CloudSaveAll treats as a failure.
        /// </summary>
        public static string Compress(string str)
        {
            try
            {
                var buffer = Encoding.UTF8.GetBytes(str);
                using (var ms = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives disposing the GZipStream. The
                    // gzip stream must be closed before ToArray, because closing writes its final
                    // block and footer.
                    using (var gzip = new GZipStream(ms, CompressionMode.Compress, true))
                        gzip.Write(buffer, 0, buffer.Length);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Reads in 4096-byte chunks until Read returns 0, then decodes the whole output as UTF-8.
        /// Corrupt input is logged and yields null.
        /// </summary>
        public static string Decompress(byte[] gzip)
        {
            try
            {
                using (GZipStream gStream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
                {
                    byte[] buffer = new byte[4096];
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        int bytesRead;
                        do
                        {
                            bytesRead = gStream.Read(buffer, 0, 4096);
                            if (bytesRead > 0)
                            {
                                outStream.Write(buffer, 0, bytesRead);
                            }
                        } while (bytesRead > 0);
                        return Encoding.UTF8.GetString(outStream.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        public static bool IsGZipped(byte[] data)
        {
            // Checks for the two-byte gzip magic header; arrays shorter than two bytes are never
            // treated as gzipped.
            return data.Length >= 2 && data[0] == 0x1f && data[1] == 0x8b;
        }

        /// <summary>
        /// Sends one round of pending files as a partial save and repeats while the upload succeeds
        /// and files are still pending. The callback fires once, at the end of the chain or on the
        /// first failure, and never fires when nothing is pending or saving is not allowed.
        /// </summary>
        public static void CloudSavePending(Action<bool> callback)
        {
            if (cloudManager.CanSave())
            {
                // An empty exclusion list means every pending file is a candidate for this round.
                var dict = GetCloudPendingData(new string[0]);
                if (dict.Count > 0)
                {
                    Debug.Log("[Save] Saving " + dict.Count + " pending data to cloud.");
                    cloudManager.Save(dict, isPartial: true, callback: success =>
                    {
                        if (success && cloudManager.HasPending())
                        {
                            // This only happens if a save is needed. We always save, so this is rarely recursive.
                            CloudSavePending(callback);
                        }
                        else
                        {
                            callback?.Invoke(success);
                        }
                    });
                }
                else
                {
                    Debug.Log("[Save] There is no pending data to save.");
                }
            }
            else
            {
                Debug.Log("[Save] Cannot do cloud save pending right now.");
            }
        }

        // Used by new game so that essential saves are not stuck on client prior to completing the new game handshake.
        public static void WaitAndSaveEssentials()
        {
            SceneAttachment.AttachCoroutine(WaitAndSaveEssentialsCoroutine());
        }

        /// <summary>
        /// Waits three frames before saving: the first lets SQLite finish loading, and the next two
        /// let an earlier save finish executing.
        /// </summary>
        static IEnumerator WaitAndSaveEssentialsCoroutine()
        {
            yield return null; // we have to yield because sqlite may not be loaded when this is first run.
            yield return null; // yield again because a previous save may still be executing
            yield return null;
            SaveEssentials();
        }

        public static void SaveEssentials()
        {
            Debug.Log("[Save] Saving essentials.");
            var saveObjs = GetEssentialSaveObjects();
            // Saving essentials triggers a cloud upload of those files once the local flush
            // succeeds.
            Save(saveObjs, triggerCloud: true);
        }

        /// <summary>
        /// Level files and essentials go into one dictionary, so the sync manager applies and
        /// flushes them as one action. A level ID that equals an essential key would make Add
        /// throw.
        /// </summary>
        public static void SaveLevel(Level level)
        {
            Debug.Log("[Save] Saving level " + level.ID + ".");
            var saveObjs = GetEssentialSaveObjects();
            var levelData = level.GetSaveDataObject();
            saveObjs.Add(GetLevelFileName(level.ID), levelData);
            var levelStats = level.Data.GetSaveDataObject();
            saveObjs.Add(GetLevelStatsFileName(level.ID), levelStats);
            Save(saveObjs, triggerCloud: true);
        }

        /// <summary>
        /// Saves essentials, camp level, camp stats and home stats together. If bring-home data
        /// exists, it is then cleared through its own clear and cloud update, and afterwards the
        /// camp and dragons are uploaded.
        /// </summary>
        public static void SaveCamp(Level camp)
        {
            Debug.Log("[Save] Saving camp.");
            var saveObjs = GetEssentialSaveObjects();
            var levelData = camp.GetSaveDataObject();
            saveObjs.Add(GetLevelFileName(camp.ID), levelData);
            var levelStats = camp.Data.GetSaveDataObject();
            saveObjs.Add(GetLevelStatsFileName(camp.ID), levelStats);
            var homeStats = camp.GetHomeStatsSaveDataObject();
            // HOME_STATS is not one of the essential keys, so adding it here does not collide with
            // GetEssentialSaveObjects.
            saveObjs.Add(GGSaveLoad.HOME_STATS, homeStats);
            Save(saveObjs, triggerCloud: true);
            if (GGSaveLoad.HasGameData(GGSaveLoad.BRING_HOME))
                ClearBringHomeData();
            GGNakamaCloudSave.UploadCampAndDragons();
        }

        /// <summary>
        /// A lighter save than SaveLevel: only player data and the current level's files are
        /// written, without the other essentials.
        /// </summary>
        public static void AutoSaveLevel()
        {
            var level = Game.Instance.CurrentLevel;
            Debug.Log("[Save] Autosaving level " + level.ID + "...");
            var saveObjs = new Dictionary<string, IBinarySerialization>();
            saveObjs.Add(PLAYER, SaveData_PlayerData.GetSaveDataObject());
            var levelData = level.GetSaveDataObject();
            saveObjs.Add(GetLevelFileName(level.ID), levelData);
            var levelStats = level.Data.GetSaveDataObject();
            saveObjs.Add(GetLevelStatsFileName(level.ID), levelStats);
            Save(saveObjs, triggerCloud: true);

            // Only upload nakama gamestate when player is in camp
            if (level.IsHomeLevel())
                GGNakamaCloudSave.UploadCampAndDragons();
        }

        /// <summary>
        /// Turns on the sync manager and rebuilds all local game state from a cloud save string.
        /// Cloud entries may still be in binary form or already in sync object form; both are
        /// merged and then written over a fully cleared store.
        /// </summary>
        public static bool ReplaceLocalBinarySaveFilesWithCloudData(string cloudJson)
        {
            GGSyncManager.SetEnabled(true);

            var saveData = GGCloudSaveManager.DeserializeSaveString(cloudJson);
            var split = GGCloudSaveManager.SplitMigratedData(saveData);

            var syncDict = DeserializeSaveDataIntoSyncObjects(split.dataBinary);

            // Entries already in sync object form are copied first, so for the same key the
            // binary-converted version is skipped in the loop below.
            var mergedDict = new Dictionary<string, GGSyncObject>(split.dataSyncObject);   // Note: We intentionally ignore discrepancies

            // Merge the two together, giving priority to mergedDict for conflicts
            foreach (var kvp in syncDict)
            {
                if (mergedDict.ContainsKey(kvp.Key))
                    continue;
                mergedDict.Add(kvp.Key, kvp.Value);
            }

            // Before overwriting all game state files be sure to clear all keys
            GGSyncManager.Instance.ClearAllData();

            // Save the merged dictionary to local Database
            bool succeeded = true;
            // succeeded starts as true and is replaced by whatever result SaveAllSyncObjects
            // passes to the callback.
            SaveAllSyncObjects(mergedDict, callback: success => { succeeded = success; });

            return succeeded;
        }

        public static void SavePlayerData(SaveData_PlayerData data)
        {
            Save(data, PLAYER);
        }

        public static SaveData_PlayerData LoadPlayerData()
        {
            return Load<SaveData_PlayerData>(PLAYER);
        }

        public static void SaveMonsters(SaveData_OwnedMonsters data)
        {
            Save(data, MONSTERS);
        }

        public static SaveData_OwnedMonsters LoadMonsters()
        {
            return Load<SaveData_OwnedMonsters>(MONSTERS);
        }

        public static void SaveLevelData(SaveData_Level data, string levelId)
        {
            Save(data, GetLevelFileName(levelId));
        }

        /// <summary>
        /// In sync mode a file counts as present only if its state is non-empty; in legacy mode
        /// only the binary file's existence is checked. Any file key works here, not just level
        /// IDs.
        /// </summary>
        public static bool HasGameData(string levelId)
        {
            if (GGSyncManager.IsEnabled)
                return !GGSyncManager.Instance.GetGameState(levelId).IsEmpty();
            else
                return localManager.HasBinaryFile(levelId);
        }

        public static void ClearLevelData(string levelId)
        {
            ClearGameData(GetLevelFileName(levelId));
        }

        /// <summary>
        /// File protection is turned off only for this clear and turned back on in the Flush
        /// callback, so it stays off until the flush finishes. Unlike ClearGameData, the sync path
        /// here queues no cloud update.
        /// </summary>
        public static void ForceDeleteCorruptedFile(string levelID)
        {
            if (GGSyncManager.IsEnabled)
            {
                GGSyncManager.EnableFileProtection = false;
                GGSyncManager.Instance.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile(levelID));
                GGSyncManager.Instance.Flush(result => { GGSyncManager.EnableFileProtection = true; });
            }
            else
            {
                ClearLevelData(levelID);
            }
        }

        public static SaveData_Level LoadLevelData(string levelId)
        {
            return Load<SaveData_Level>(GetLevelFileName(levelId));
        }

        /// <summary>
        /// Both paths return -1 when the level has no saved data. Legacy files are read with the
        /// smaller SaveData_LevelVersion type, so only the version has to be readable.
        /// </summary>
        public static int LoadLevelVersion(string levelId)
        {
            if (GGSyncManager.IsEnabled)
            {
                return LoadLevelData(levelId)?.m_mapVersion ?? -1;
            }
            else
            {
                return Load<SaveData_LevelVersion>(GetLevelFileName(levelId))?.version ?? -1;
            }
        }

        public static void SaveLevelStats(SaveData_LevelStats data, string levelId)
        {
            Save(data, GetLevelStatsFileName(levelId));
        }

        public static SaveData_LevelStats LoadLevelStats(string levelId)
        {
            return Load<SaveData_LevelStats>(GetLevelStatsFileName(levelId));
        }

        /// <summary>
        /// GetCampStatsFileName ignores levelId, so every camp reads and writes the same HOME_STATS
        /// key.
        /// </summary>
        public static void SaveHomeStats(string levelId, SaveData_HomeStats data)
        {
            Save(data, GetCampStatsFileName(levelId));
        }

        public static SaveData_HomeStats LoadHomeStats(string levelId)
        {
            return Load<SaveData_HomeStats>(GetCampStatsFileName(levelId));
        }

        public static void ClearBringHomeData()
        {
            ClearGameData(BRING_HOME);
        }

        public static void SaveBringHomeData(SaveData_BringHome data)
        {
            Save(data, BRING_HOME);
        }

        public static SaveData_BringHome LoadBringHomeData()
        {
            return Load<SaveData_BringHome>(BRING_HOME);
        }

        public static void SaveMetrics(SaveData_InnerMetrics data)
        {
            Save(data, METRICS);
        }

        public static SaveData_InnerMetrics LoadMetrics()
        {
            return Load<SaveData_InnerMetrics>(METRICS);
        }

        public static void SaveObjectStates(SaveData_ObjectDefState data)
        {
            Save(data, OBJECT_STATES);
        }

        public static SaveData_ObjectDefState LoadObjectStates()
        {
            return Load<SaveData_ObjectDefState>(OBJECT_STATES);
        }

        public static void SaveSettings(SaveData_Settings data)
        {
            Save(data, SETTINGS);
        }

        public static SaveData_Settings LoadSettings()
        {
            return Load<SaveData_Settings>(SETTINGS);
        }

        public static void ClearTutorialData()
        {
            ClearGameData(TUTORIAL);
        }

        public static void SaveTutorial(SaveData_Tutorial data)
        {
            Save(data, TUTORIAL);
        }

        public static SaveData_Tutorial LoadTutorial()
        {
            return Load<SaveData_Tutorial>(TUTORIAL);
        }

        public static void SaveWorldMap(SaveData_Map_World data)
        {
            Save(data, WORLD_MAP);
        }

        public static SaveData_Map_World LoadWorldMap()
        {
            return Load<SaveData_Map_World>(WORLD_MAP);
        }

        public static SaveData_DragonBook LoadDragonBook()
        {
            return Load<SaveData_DragonBook>(DRAGON_BOOK);
        }

        public static void SaveDragonBook(SaveData_DragonBook data)
        {
            Save(data, DRAGON_BOOK);
        }

        //--------------------------------------------------------------------------
        //	PRIVATE METHODS
        //--------------------------------------------------------------------------

        static void Save(Dictionary<string, IBinarySerialization> saveObjs, bool triggerCloud = true)
        {
            // Method 1: This is the new sync manager.
            if (GGSyncManager.IsEnabled)
            {
                // Only values that implement ISyncObject are exported; other values are skipped
                // without a log in this mode.
                var action = new GGSyncAction(SyncType.Asynchronous);
                foreach (var pair in saveObjs)
                {
                    // using sync manager's sync objects
                    if (pair.Value is ISyncObject syncObj)
                    {
                        string objName = pair.Key;
                        action.Add(new SyncAction_ReplaceFile(objName, syncObj.Export()));
                    }
                }
                // The cloud upload waits for the flush result, so the cloud is never asked for
                // files that failed to reach the local database. The result of
                // ApplyActionToGameState itself is not checked here.
                GGSyncManager.Instance.ApplyActionToGameState(action);
                GGSyncManager.Instance.Flush(result =>
                {
                    // sync manager successfully created local database. Create a cloud snapshot.
                    if (result == true && triggerCloud)
                    {
                        CloudSave(saveObjs.Keys, null);
                    }
                });
            }
            // Method 2: This is the old way of saving data.
            else
            {
                // In legacy mode each object is serialized and written as its own binary file. A
                // failure for one file is logged or skipped and does not stop the others, and no
                // cloud upload is started.
                var byteArrays = new Dictionary<string, byte[]>();
                foreach (var pair in saveObjs)
                {
                    var objName = pair.Key;
                    var obj = pair.Value;
                    var bytes = Serialize(obj);
                    if (bytes == null)
                    {
                        Debug.LogError("[Save] Failed to serialize " + objName);
                        continue;
                    }

                    bool success = localManager.SaveBinaryData(bytes, objName);
                    if (success)
                    {
                        byteArrays.Add(objName, bytes);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single object so that single-file saves follow the same path and cloud rules as
        /// batch saves.
        /// </summary>
        static void Save(IBinarySerialization data, string fileId, bool triggerCloud = true)
        {
            var dict = new Dictionary<string, IBinarySerialization>();
            dict.Add(fileId, data);
            Save(dict, triggerCloud);
        }

        /// <summary>
        /// Returns default(T), which is null for class types, when the file is missing, empty or
        /// unreadable. In sync mode T must implement ISyncObject; any other type is logged as
        /// unsupported and also gets default(T).
        /// </summary>
        static T Load<T>(string fileId) where T : IBinarySerialization, new()
        {
            // Method 1: This is the new sync manager.
            if (GGSyncManager.IsEnabled)
            {
                // using sync manager's sync objects
                if (typeof(ISyncObject).IsAssignableFrom(typeof(T)))
                {
                    var syncObj = GGSyncManager.Instance.GetGameState(fileId);
                    if (syncObj != null)
                    {
                        // An empty state means nothing was ever saved under this key, so callers
                        // see null rather than a blank object.
                        if (syncObj.IsEmpty())
                            return default(T);

                        var ot = new T();
                        ((ISyncObject)ot).Import(syncObj);
                        Crashlytics.Log($"Loaded file [{fileId}]");
                        return ot;
                    }
                }
                // This is also reached when GetGameState returns null for a supported type, so
                // that case is logged as unsupported too.
                Crashlytics.Log("[GGSyncManager] Detected unsupported save data: " + fileId);
                Debug.LogError($"[GGSyncManager] Detected unsupported save data: " + fileId);
            }
            // Method 2: This is the old way of saving data.
            else
            {
                var bytes = localManager.LoadBinaryData(fileId);
                if (bytes == null)
                {
                    return default(T);
                }

                var t = Deserialize<T>(bytes);
                if (t == null)
                    Debug.Log("[Save] Error while deserializing " + fileId + ".");

                return t;
            }

            return default(T);
        }

        /// <summary>
        /// Removes a file from local storage and then queues its key for cloud upload right away,
        /// without waiting for the asynchronous flush; this runs in both storage modes.
        /// </summary>
        static void ClearGameData(string fileId)
        {
            // Method 1: This is the new sync manager.
            if (GGSyncManager.IsEnabled)
            {
                GGSyncManager.Instance.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile(fileId));
                GGSyncManager.Instance.Flush(result => { });
            }
            // Method 2: This is the old way of saving data.
            else
                localManager.DeleteBinaryFile(fileId);
            CloudSave(new[] { fileId }, null);
        }

        /// <summary>
        /// Builds a fresh snapshot of every essential file by calling each factory, in
        /// essentialFiles order.
        /// </summary>
        static Dictionary<string, IBinarySerialization> GetEssentialSaveObjects()
        {
            var dict = new Dictionary<string, IBinarySerialization>();
            foreach (var fileId in essentialFiles)
            {
                var obj = saveAccessors[fileId].Invoke();
                dict.Add(fileId, obj);
            }
            return dict;
        }

        /// <summary>
        /// Chooses one group of pending files per round: core files if any are pending, otherwise
        /// the camp, otherwise everything else minus old event levels. With {_playerData,
        /// Level_Home, Level_3} pending, only _playerData is sent; the others wait for later
        /// rounds.
        /// </summary>
        static Dictionary<string, string> GetCloudPendingData(IEnumerable<string> except)
        {
            var ids = new HashSet<string>(cloudManager.GetPending().Except(except));

            // If core data is present, only send core data. (There is enough space to do this from time to time)
            if (HasCoreFiles(ids))
            {
                ids = ExtractCoreFiles(ids);
            }
            else if (HasCamp(ids))
            {
                ids = ExtractCamp(ids);
            }
            else
            {
                // get rid of old events
                var discardEvents = ExtractOldEvents(ids);
                // Old event levels are removed from the pending list for good, not just skipped,
                // so they are never uploaded.
                if (discardEvents.Count > 0)
                    cloudManager.ClearPending(discardEvents);

                // discard events from ids
                ids = DiscardOldEvents(ids);
            }

            var dict = new Dictionary<string, string>();
            foreach (var id in ids)
            {
                var syncData = GGSyncManager.Instance.GetGameState(id);
                // Compress can return null on failure, and that null is stored as the value for
                // this id.
                dict.Add(id, Compress(syncData.WriteToJson()));
            }

            return dict;
        }

        /// <summary>
        /// Selects pending ids that are known event levels other than the one running now. When no
        /// event is running, activeEventName stays null and every pending event level is selected.
        /// </summary>
        static HashSet<string> ExtractOldEvents(HashSet<string> ids)
        {
            string activeEventName = null;
            if (GGEventManager.AreAnyEventsUnderway())
            {
                var eventData = GGEventManager.GetEventUnderWay();
                activeEventName = eventData.m_eventName;
            }
            return new HashSet<string>(ids.Where(i => 
                LevelDataManager.LevelData.ContainsKey(i) && 
                LevelDataManager.LevelData[i].IsEventLevel &&
                i != activeEventName));
        }

        static HashSet<string> DiscardOldEvents(HashSet<string> ids)
        {
            var exclude = ExtractOldEvents(ids);
            return new HashSet<string>(ids.Except(exclude));
        }

        /// <summary>
        /// Ignores its argument and always returns just the camp; it is called only after HasCamp
        /// returned true.
        /// </summary>
        static HashSet<string> ExtractCamp(HashSet<string> ids)
        {
            var camp = new HashSet<string>();
            camp.Add("Level_Home");
            return camp;
        }

        static bool HasCamp(HashSet<string> ids)
        {
            return ids.Contains("Level_Home");
        }

        static HashSet<string> ExtractCoreFiles(HashSet<string> ids)
        {
            var core = new HashSet<string>(coreFiles);
            return new HashSet<string>(ids.Intersect(core));
        }

        static bool HasCoreFiles(HashSet<string> ids)
        {
            var core = new HashSet<string>(coreFiles);
            return core.Overlaps(ids);
        }

        /// <summary>
        /// obj.Write and writer.Save both run before stream.ToArray, inside the using block, so the
        /// returned bytes contain everything they produced. Exceptions are logged and yield null,
        /// which the legacy save loop skips.
        /// </summary>
        static byte[] Serialize(IBinarySerialization obj)
        {
            try
            {
                var stream = new MemoryStream();
                var bw = new BinaryWriter(stream);
                using (var writer = new GGBinaryWriter(bw))
                {
                    obj.Write(writer);
                    writer.Save(false);
                    return stream.ToArray();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// The generic version of the reflection-based reader above; failures are logged and return
        /// default(T).
        /// </summary>
        static T Deserialize<T>(byte[] data) where T : IBinarySerialization, new()
        {
            try
            {
                using (var reader = new GGBinaryReader(data))
                {
                    var t = new T();
                    t.Read(reader);
                    return t;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        static string GetLevelFileName(string levelId)
        {
            return levelId;
        }

        /// <summary>
        /// For "Level_3" this gives "Level_3_stats", the same suffix that GetDataType maps to
        /// SaveData_LevelStats.
        /// </summary>
        static string GetLevelStatsFileName(string levelId)
        {
            return levelId + "_stats";
        }

        static string GetCampStatsFileName(string levelId)
        {
            return HOME_STATS;
        }

        public static void LoadEggBank()
        {
            Load<SaveData_EggBank>(EGG_BANK);
        }

        public static void LoadPurchaseHistory()
        {
            Load<SaveData_PurchaseHistory>(PURCHASE_HISTORY);
        }

        public static void SaveCloudData(SaveData_Cloud saveData)
        {
            // triggerCloud is false, so saving cloud bookkeeping never starts a cloud upload;
            // CLOUD_STATE is also in excludeFromCloud.
            Save(saveData, CLOUD_STATE, false); // <-- no cloud triggering
        }

        public static SaveData_Cloud LoadCloudData()
        {
            var syncManager = GGSyncManager.Instance;
            // The cloud state may not be in memory yet, so it is loaded straight from the SQLite
            // store first, and null is returned if that load fails.
            if (GGSyncManager.IsEnabled && !syncManager.GameStateHasData(CLOUD_STATE))
            {
                // If the data is not already in memory load it manually
                var mig = (GGSyncManagerSQLite)syncManager;
                if (!mig.LoadFileImmediate(CLOUD_STATE))
                    return null;
            }
            return Load<SaveData_Cloud>(CLOUD_STATE);
        }

        static GGSaveLoad()
        {
            excludeFromCloud = new HashSet<string>
            {
                CLOUD_STATE
            };
            // Every entry here needs a factory in saveAccessors below.
            essentialFiles = new[]
            {
                MONSTERS,
                PLAYER,
                TUTORIAL,
                OBJECT_STATES,
                METRICS,
                SETTINGS,
                EGG_BANK,
                PURCHASE_HISTORY
            };
            // The same eight keys as essentialFiles, followed by four files that are not rebuilt
            // on every save.
            coreFiles = new[]
            {
                MONSTERS,
                PLAYER,
                TUTORIAL,
                OBJECT_STATES,
                METRICS,
                SETTINGS,
                EGG_BANK,
                PURCHASE_HISTORY,
                WORLD_MAP,
                HOME_STATS,
                BRING_HOME,
                DRAGON_BOOK
            };
            saveAccessors = new Dictionary<string, Func<IBinarySerialization>>
            {
                {MONSTERS, OwnedMonsterManager.GetSaveData},
                {PLAYER, SaveData_PlayerData.GetSaveDataObject},
                {TUTORIAL, TomeTip.GetSaveDataObject},
                {OBJECT_STATES, SaveData_ObjectDefState.GetSaveDataObject},
                {METRICS, InnerMetrics.GetSaveDataObject},
                {SETTINGS, SaveData_Settings.GetSaveDataObject},
                {EGG_BANK, SaveData_EggBank.GetSaveDataObject},
                {PURCHASE_HISTORY, SaveData_PurchaseHistory.GetSaveDataObject}
            };
            // Covers exactly the twelve coreFiles keys; CLOUD_STATE and level keys are not listed
            // and go through GetDataType's fallback rules.
            dataTypes = new Dictionary<string, Type>
            {
                {OBJECT_STATES, typeof(SaveData_ObjectDefState)},
                {MONSTERS, typeof(SaveData_OwnedMonsters)},
                {METRICS, typeof(SaveData_InnerMetrics)},
                {HOME_STATS, typeof(SaveData_HomeStats)},
                {BRING_HOME, typeof(SaveData_BringHome)},
                {WORLD_MAP, typeof(SaveData_Map_World)},
                {PLAYER, typeof(SaveData_PlayerData)},
                {SETTINGS, typeof(SaveData_Settings)},
                {TUTORIAL, typeof(SaveData_Tutorial)},
                {DRAGON_BOOK, typeof(SaveData_DragonBook)},
                {PURCHASE_HISTORY, typeof(SaveData_PurchaseHistory)},
                {EGG_BANK, typeof(SaveData_EggBank)}
            };
        }
    }
}
