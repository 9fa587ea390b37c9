/*
 * Keeps the cloud-save on/off state and the set of save entries still awaiting upload, and drives
 * backend authentication, activation through a Facebook token, mismatch resolution and uploads.
 * Both pieces of state live in a SaveData_Cloud object loaded in Initialize and written back
 * through PersistData whenever isActive or the pending set changes, so Initialize must run before
 * any member that touches them. Initialize authenticates and, when cloud save was on, asks the
 * backend whether the player is still active. Activate either turns saving on or hands a
 * GGCloudSaveMismatch to the caller, whose chosen action goes to ResolveMismatch. Save forwards
 * data to GGCloudHandler.UploadSaveData one upload at a time and records timing and outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.VelteNor;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGCloudSaveManager
    {
        public const int k_firstTimeConnectGemBonus = 25;

        /// <summary>
        /// Null until Initialize runs; isActive, the pending-set members and PersistData all
        /// dereference it.
        /// </summary>
        private SaveData_Cloud saveData;

        /// <summary>
        /// Follows backend authentication directly, so it stays false until Authenticate in
        /// Initialize succeeds.
        /// </summary>
        public bool isReady => backend.IsAuthenticated;

        public bool isActive
        {
            get => saveData.IsActive;
            // Every assignment writes the whole cloud data object to disk through PersistData, so
            // repeated assignments each cost a save.
            private set
            {
                saveData.IsActive = value;
                PersistData();
            }
        }

        /// <summary>
        /// Stored in the general database under its own key, separately from saveData, so
        /// MigrateStorage and PersistData never touch it.
        /// </summary>
        public bool collectedFirstTimeGemBonus
        {
            get => LorraVex.GetDB().GetBool("collected_fb_first_time_gem_bonus");
            set => LorraVex.GetDB().SetBool("collected_fb_first_time_gem_bonus", value);
        }

        /// <summary>
        /// Set at the start of Save and cleared in its upload callback; while true, further Save
        /// calls return false at once.
        /// </summary>
        public bool isSyncing { get; private set; }

        /// <summary>
        /// Save only fills in the time when this is null, so after the first attempt the time stays
        /// fixed: an attempt at T1 then one at T2 both leave time T1, and only didFail changes.
        /// </summary>
        public SyncInfo? lastSync { get; private set; }

        /// <summary>
        /// Set to DateTime.Now after each successful upload, or from the legacy last_sync_time key
        /// during Initialize.
        /// </summary>
        public SyncInfo? lastSuccessfullSync { get; private set; }

        private HashSet<string> pendingData => saveData.PendingFiles;

        /// <summary>
        /// True when any entry is still pending or the last attempt was marked failed; no attempt
        /// yet (null lastSync) counts as not failed.
        /// </summary>
        public bool didLastSyncFail => HasPending() || lastSync?.didFail == true;

        /// <summary>
        /// Resolved anew on each access, so the service in use is whatever LorraVex returns at that
        /// moment.
        /// </summary>
        private static IGameBackendService backend => LorraVex.GetGameBackendService();

        /// <summary>
        /// The callback runs once authentication and any follow-up check end, on success and
        /// failure alike. If the authentication module is null, only a log line is written and the
        /// callback is not invoked.
        /// </summary>
        public void Initialize(Action callback)
        {
            if (LorraVex.GetDB().HasKey("last_sync_time"))
            {
                Debug.Log("[CloudSave] Migrating from previous sync time bookkeeping to the new one.");
                // The legacy value is a Windows file time; FromFileTime converts it to local time.
                // The key is removed afterwards, so this migration happens once.
                var time = DateTime.FromFileTime(LorraVex.GetDB().GetLong("last_sync_time"));
                lastSuccessfullSync = new SyncInfo(time, false);
                LorraVex.GetDB().Remove("last_sync_time");
            }

            // A missing cloud file gives a fresh SaveData_Cloud, and MigrateStorage then folds in
            // older storage before anything reads the state.
            saveData = GGSaveLoad.LoadCloudData() ?? new SaveData_Cloud();
            MigrateStorage();

            if (pendingData != null)
                Debug.Log(
                    $"[CloudSave] There are {pendingData.Count} pending data: ({string.Join(", ", pendingData.ToArray())})");

            // enable game backend sync
            var authModule = backend.GetModule<AuthenticationGBSModule>();
            if (authModule != null)
            {
                authModule.Authenticate(() =>
                {
                    Log("[CloudSave] Backend successfully authenticated");
                    IdLinkEvent.LinkGameSparks(authModule.PlayerId);
                    if (isActive)
                    {
                        // cloud save is on, check if player is active
                        Log("[CloudSave] Cloud sync is active, will check if player is active");
                        // The lambda parameter isActive shadows the property; inside this callback
                        // it means the backend's answer, while the property keeps the stored
                        // state.
                        GameBackend.AuthenticationModule.IsPlayerActive((isActive, reason) =>
                        {
                            GGCloudSaveFix.OnSuccessfullRequest();

                            if (isActive == false)
                            {
                                Log($"[CloudSave] Player is not active with reason: {reason}");
                                Deactivate();
                            }
                            else
                            {
                                Log("[CloudSave] Player is still active");
                            }

                            callback?.Invoke();
                        }, ex =>
                        {
                            // Fatal error types deactivate first; other errors would try the
                            // device-mapping fix, and any remaining error leaves isActive
                            // unchanged and continues.
                            var shouldDeactivate = GGCloudHandler.ShouldDeactivatePlayer(ex);
                            if (shouldDeactivate)
                            {
                                Log($"[CloudSave] Fatal error while checking if player is active. Deactivating device: {ex}");
                                Deactivate();
                                callback?.Invoke();
                                return;
                            }

                            var shouldApplyFix = GGCloudSaveFix.ShouldApplyFix(ex);
                            if (shouldApplyFix)
                            {
                                GGCloudSaveFix.ApplyFix(p =>
                                {
                                    if (p == false)
                                    {
                                        Log($"[CloudSave] Error after applying fix. Deactivating device: {ex}");
                                        Deactivate();
                                    }

                                    callback?.Invoke();
                                });
                            }
                            else
                            {
                                Log("[CloudSave] Device mapping won't be tried");
                                Log($"[CloudSave] Error while checking if player is active: {ex}");
                                callback?.Invoke();
                            }
                        });
                    }
                    else
                    {
                        callback?.Invoke();
                    }
                }, ex =>
                {
                    Log($"[CloudSave] Error while authenticating to backend: {ex}");
                    callback?.Invoke();
                });
            }
            else
            {
                Log("[CloudSave] Enabling cloud save failed! GameBackend Authentication module is not ready!");
            }
        }

        /// <summary>
        /// Requires authentication; otherwise reports Fail_NotAuthenticated without a backend call.
        /// When remote data holds both required keys, isActive is left as it was and the decision
        /// waits for ResolveMismatch; without a callback that branch does nothing at all.
        /// </summary>
        public void Activate(string i_accessToken, Action<Result, GGCloudSaveMismatch> callback)
        {
            if (isReady == false)
            {
                Log("[CloudSave] Is not authenticated with backend");
                callback?.Invoke(Result.Fail_NotAuthenticated, default);
                return;
            }

            GameBackend.PersistencyModule.SyncDataWithFacebookAuth(i_accessToken, remoteData =>
            {
                Log("[CloudSave] Activation successfull");

                // might need to apply fix
                GGCloudSaveFix.OnSuccessfullRequest();

                // Only remote data carrying both save_data and save_metadata counts as a
                // conflicting save; anything less is treated as a first activation.
                var hasRemoteSave = GGCloudHandler.HasRemoteSaveData(remoteData);
                if (hasRemoteSave)
                {
                    Log("[CloudSave] Mismatch!");
                    if (callback != null)
                    {
                        var mismatchData = GGCloudHandler.CreateMismatchData(remoteData);
                        if (mismatchData == null)
                        {
                            Log("[CloudSave] Cloudn't create mismatch data");
                            callback?.Invoke(Result.Fail_Mismatch_Not_Created, default);
                        }
                        else
                        {
                            callback.Invoke(Result.Mismatch_Found, mismatchData);
                        }
                    }
                }
                else
                {
                    Log("[CloudSave] No mismatch");

                    // no cloud save data, the first time activation
                    isActive = true; // persists the state
                    callback?.Invoke(Result.Success, default);
                }
            }, ex =>
            {
                // Backend failures not handled by the fix turn cloud save off and report
                // Fail_Backend.
                if (GGCloudSaveFix.ShouldApplyFix(ex))
                {
                    GGCloudSaveFix.ApplyFix(p =>
                    {
                        if (p)
                        {
                            isActive = true;
                            callback?.Invoke(Result.Success, default);
                        }
                        else
                        {
                            Log($"[CloudSave] Error while activating with backend: {ex}");
                            isActive = false;
                            callback?.Invoke(Result.Apply_Fix_Fail, default);
                        }
                    });
                }
                else
                {
                    Log("[CloudSave] Device mapping won't be tried");
                    Log($"[CloudSave] Error while activating with backend: {ex}");
                    isActive = false;
                    callback?.Invoke(Result.Fail_Backend, default);
                }
            });
        }

        /// <summary>
        /// Persists the off state and sends an analytics event; the pending set is kept, so
        /// didLastSyncFail can stay true afterwards.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            Log("[CloudSave] Deactivated cloud save");
            GGAnalyticsHelper.SendCloudSaveEvent("deactivate", GGAnalyticsHelper.GetCurrentScreenId());
        }

        /// <summary>
        /// Adds Game.IsLoaded to the readiness and active checks that Save itself performs.
        /// </summary>
        public bool CanSave()
        {
            return isReady && isActive && Game.IsLoaded;
        }

        /// <summary>
        /// Handles the three mismatch choices; an Action value outside them matches no case and the
        /// callback is never invoked.
        /// </summary>
        public void ResolveMismatch(GGCloudSaveMismatch mismatchData, GGCloudSaveMismatch.Action chosenOption,
                                    Action<bool> callback)
        {
            switch (chosenOption)
            {
                case (GGCloudSaveMismatch.Action.LoadFromRemote):
                {
                    // extract save data
                    var saveJson = GGCloudHandler.ExtractSaveDataFromRemoteData(mismatchData.remoteData);
                    if (saveJson == null)
                    {
                        callback?.Invoke(false);
                        return;
                    }

                    GGSyncManager.SetEnabled(true);

                    // The remote save string is read as a key-to-string dictionary, and each entry
                    // is sorted by SplitMigratedData into raw binary or already-built sync
                    // objects.
                    var saveData  = DeserializeSaveString(saveJson);
                    var splitData = SplitMigratedData(saveData);
                    var allData   = GGSaveLoad.DeserializeSaveDataIntoSyncObjects(splitData.dataBinary);
                    // Sync-object entries are copied first and binary-decoded ones added only for
                    // missing keys, so if key "a" appears in both, the sync-object version wins.
                    var sorted    = new Dictionary<string, GGSyncObject>(splitData.dataSyncObject);
                    foreach (var pair in allData)
                    {
                        if (sorted.ContainsKey(pair.Key))
                            continue;

                        sorted.Add(pair.Key, pair.Value);
                    }

                    // Local sync data is cleared before the remote set is written; if that write
                    // fails, cloud save is deactivated with the local data already cleared.
                    GGSyncManager.Instance.ClearAllData();
                    GGSaveLoad.SaveAllSyncObjects(sorted, success =>
                    {
                        if (success == false)
                        {
                            GuiManager.ErrorMessage("Failed to save remote cloud data! Deactivating cloud saves...");
                            Deactivate();
                            callback?.Invoke(false);
                            return;
                        }

                        isActive = true;
                        // Any binary entry means the set still needs converting, so CloudSaveAll
                        // receives the caller's callback and reports the final outcome.
                        var needsToMigrateToCloudSave = splitData.dataBinary.Count > 0;
                        if (needsToMigrateToCloudSave)
                        {
                            // let the cloud saving pipeline convert these saves into cloud saves
                            GGSaveLoad.CloudSaveAll(callback);
                        }
                        else
                        {
                            // we can skip migrating because all save files are already in sync object format
                            // therefore cloud save is enabled after this line
                            callback?.Invoke(true);
                        }
                    });
                    break;
                }

                case (GGCloudSaveMismatch.Action.OverrideRemoteWithLocal):
                {
                    // save all data
                    isActive = true;
                    // The callback gets isActive when CloudSaveAll completes, not CloudSaveAll's
                    // own result, so it reads true unless something deactivated in between.
                    GGSaveLoad.CloudSaveAll(_ =>
                    {
                        callback?.Invoke(isActive);
                    });
                    break;
                }

                case (GGCloudSaveMismatch.Action.KeepLocalAndDisconnect):
                {
                    // Local data is kept as is; cloud save is turned off and the choice reports
                    // success.
                    isActive = false;
                    callback?.Invoke(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Each entry is skipped if empty, otherwise Base64-decoded: gzip bytes are decompressed
        /// into JSON and kept as a sync object only if it parses and is non-empty; other bytes go
        /// to dataBinary unchanged; text that isn't Base64 is recorded as an exception and dropped.
        /// A null dictionary throws at the foreach.
        /// </summary>
        public static CloudSaveSplitData SplitMigratedData(Dictionary<string, string> saveData)
        {
            var splitData = new CloudSaveSplitData
                            {
                                dataBinary     = new Dictionary<string, byte[]>(),
                                dataSyncObject = new Dictionary<string, GGSyncObject>(),
                            };

            foreach (var pair in saveData)
            {
                if (string.IsNullOrEmpty(pair.Value))
                    continue;

                var objData = TryConvertFromBase64(pair.Value);
                if (objData != null)
                {
                    if (GGSaveLoad.IsGZipped(objData))
                    {
                        var json    = GGSaveLoad.Decompress(objData);
                        var objBank = TryConvertFromJson(json);
                        if (objBank != null && !objBank.IsEmpty())
                            splitData.dataSyncObject.Add(pair.Key, objBank);
                    }
                    else
                    {
                        splitData.dataBinary.Add(pair.Key, objData);
                    }
                }
                else
                {
                    Globals.RecordException("InvalidCloudDataFormat",
                                            $"Failed to deserialize {pair.Key}");
                }
            }

            return splitData;
        }

        /// <summary>
        /// Any exception from the GGSyncObject constructor becomes null, so bad JSON silently drops
        /// that entry.
        /// </summary>
        private static GGSyncObject TryConvertFromJson(string jsonStr)
        {
            try
            {
                var objBank = new GGSyncObject(jsonStr);
                return objBank;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on malformed input such as "abc", whose
        /// length is not a multiple of four; that case returns null.
        /// </summary>
        private static byte[] TryConvertFromBase64(string base64Str)
        {
            try
            {
                return Convert.FromBase64String(base64Str);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Dictionary<string, string> DeserializeSaveString(string json)
        {
            var result = GGJson.Deserialize<Dictionary<string, string>>(json);
            return result;
        }

        /// <summary>
        /// Fails fast with false when not ready, not active or already uploading, leaving the
        /// pending set unchanged. On success the uploaded keys leave the pending set; because
        /// UploadSaveData adds "save_metadata" to this same dictionary, that key is cleared too.
        /// </summary>
        public void Save(Dictionary<string, string> data, bool isPartial, Action<bool> callback)
        {
            if (isReady == false || isActive == false)
            {
                callback?.Invoke(false);
                return;
            }

            if (isSyncing)
            {
                Debug.Log("[CloudSave] Is already saving. Will skip.");
                callback?.Invoke(false);
                return;
            }

            isSyncing = true;
            // Keeps the first recorded time and resets didFail to false for the attempt now
            // starting.
            lastSync = new SyncInfo(lastSync == null ? DateTime.Now : lastSync.Value.time, false);
            Debug.Log($"[CloudSave] Saving: {string.Join(", ", data.Keys.ToArray())}");
            GGCloudHandler.UploadSaveData(data, isPartial, result =>
            {
                isSyncing = false;
                var wasSuccessfull = result == GGCloudHandler.Result.Success;
                if (wasSuccessfull)
                {
                    ClearPending(data.Keys);
                    lastSuccessfullSync = new SyncInfo(DateTime.Now, false);
                }

                // lastSync was set at the start of this call, so Value is present; didFail records
                // whether this attempt failed.
                lastSync = new SyncInfo(lastSync.Value.time, !wasSuccessfull);

                // The backend reported a fatal player state, so cloud save is switched off after
                // the bookkeeping above.
                if (result == GGCloudHandler.Result.Fail_DeactivedDevice)
                {
                    Deactivate();
                }

                callback?.Invoke(wasSuccessfull);
            });
        }

        /// <summary>
        /// Persists state and, if an upload is still in flight, marks it failed so didLastSyncFail
        /// reads true; the upload callback overwrites that mark if it finishes later.
        /// </summary>
        public void OnApplicationPause()
        {
            PersistData();
            if (isActive && isSyncing)
            {
                lastSync = new SyncInfo(lastSync.Value.time, true);
            }
        }

        private static void Log(string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// UnionWith ignores duplicates, and each call writes the updated set to disk.
        /// </summary>
        public void SetPending(IEnumerable<string> ids)
        {
            pendingData.UnionWith(ids);

            PersistData();
        }

        public void ClearPending(IEnumerable<string> ids)
        {
            pendingData.ExceptWith(ids);

            PersistData();
        }

        public void ClearPendingAll()
        {
            pendingData.Clear();

            PersistData();
        }

        /// <summary>
        /// Returns the live set, so changes made through it skip PersistData until another member
        /// persists.
        /// </summary>
        public HashSet<string> GetPending()
        {
            return pendingData;
        }

        public bool HasPending()
        {
            return pendingData.Count > 0;
        }

        private void PersistData()
        {
            Debug.Log($"[CloudSave] Save data {saveData.IsActive} {saveData.PendingFiles.Count}");
            GGSaveLoad.SaveCloudData(saveData);
        }

        /// <summary>
        /// Legacy storage can only turn cloud save on, never off, and legacy pending entries are
        /// taken only when the current set is empty. State is persisted before the old keys are
        /// deleted, so stopping between the two steps loses nothing and the next launch migrates
        /// again.
        /// </summary>
        private void MigrateStorage()
        {
            var hasIsActive = LorraVex.GetDB().HasKey("is_cloud_sync_enabled");
            var hasPendingData = GGPersistance.Has("pending_data");

            // Migrate active flag
            if (hasIsActive)
            {
                var isActive = LorraVex.GetDB().GetBool("is_cloud_sync_enabled");
                if (isActive)
                    saveData.IsActive = true;
            }

            // Migrate pending data
            if (hasPendingData && saveData.PendingFiles.Count == 0)
            {
                var data = GGPersistance.GetObject<HashSet<string>>("pending_data");
                if (data != null)
                    saveData.PendingFiles = data;
            }

            if (hasIsActive || hasPendingData)
            {
                PersistData();
                LorraVex.GetDB().Remove("is_cloud_sync_enabled");
                GGPersistance.Delete("pending_data");
            }
        }

        /// <summary>
        /// Held in nullable properties and replaced whole on each change rather than edited in
        /// place.
        /// </summary>
        public struct SyncInfo
        {
            public DateTime time;
            public bool     didFail;

            public SyncInfo(DateTime time, bool didFail)
            {
                this.time    = time;
                this.didFail = didFail;
            }
        }

        /// <summary>
        /// Output of SplitMigratedData: entries still in raw binary form, and entries already
        /// decoded into sync objects.
        /// </summary>
        public struct CloudSaveSplitData
        {
            public Dictionary<string, byte[]>   dataBinary;
            public Dictionary<string, GGSyncObject> dataSyncObject;
        }

        /// <summary>
        /// Outcomes reported by Activate.
        /// </summary>
        public enum Result
        {
            Success,
            Fail_NotAuthenticated,
            Mismatch_Found,
            Fail_Backend,
            Apply_Fix_Fail,
            Fail_Mismatch_Not_Created,
        }
    }

    /// <summary>
    /// Holds what a caller needs to choose how to resolve conflicting saves: both metadata
    /// snapshots and the full remote dictionary that LoadFromRemote reads from.
    /// </summary>
    public class GGCloudSaveMismatch
    {
        public GGSaveMetaData localMetadata;
        public GGSaveMetaData remoteMetadata;
        public Dictionary<string, string> remoteData;

        /// <summary>
        /// Inside this class Action names this enum, not System.Action; GGCloudSaveManager's
        /// Action&lt;bool&gt; parameters still mean the delegate type.
        /// </summary>
        public enum Action
        {
            LoadFromRemote,
            OverrideRemoteWithLocal,
            KeepLocalAndDisconnect
        }
    }
}
