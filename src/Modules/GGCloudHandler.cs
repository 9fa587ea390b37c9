/*
 * Wraps the cloud-save exchange with the game backend, holding no state beyond its key constants.
 * It checks whether a remote data dictionary carries both the save and the metadata entries,
 * builds a metadata record from current local progress, and turns a remote dictionary into
 * mismatch data for comparison. UploadSaveData embeds fresh metadata into the caller's dictionary,
 * serializes the whole dictionary into one JSON string stored under the save-data key, picks a
 * full or partial backend write, and reports a Result through the callback. Backend failures are
 * sorted by ShouldDeactivatePlayer, which parses the exception's raw JSON into the nested
 * BackendResponse shape.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Persistency;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGCloudHandler
    {
        private const string SAVE_DATA_KEY = "save_data";
        private const string SAVE_METADATA_KEY = "save_metadata";
        /// <summary>
        /// HasRemoteSaveData requires every key in this list, so adding a key here makes older
        /// remote saves that lack it count as absent.
        /// </summary>
        private static readonly List<string> requiredRemoteDataKeys = new List<string>
                                                                      {
                                                                          SAVE_DATA_KEY,
                                                                          SAVE_METADATA_KEY,
                                                                      };


        /// <summary>
        /// Returns true only when each required key is present; a null dictionary, or one holding
        /// only "save_data", gives false. Values are not inspected, so a key mapped to an empty
        /// string still counts.
        /// </summary>
        public static bool HasRemoteSaveData(Dictionary<string, string> remoteData)
        {
            if (remoteData == null)
                return false;

            foreach (var key in requiredRemoteDataKeys)
            {
                if (!remoteData.ContainsKey(key))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Mutates the caller's dictionary by inserting or overwriting the metadata entry, so the
        /// caller sees "save_metadata" among its keys afterwards. Serialization failures report
        /// Fail_Serialization synchronously, before any backend call; otherwise the backend's
        /// success or error callback decides the result.
        /// </summary>
        public static void UploadSaveData(Dictionary<string, string> data, bool isPartial, Action<Result> callback)
        {
            Debug.Log("[CloudSave] Uploading save data");

            // Upload meta data
            var metaData  = CreateMetaData();
            var metaJson  = GGJson.Serialize(metaData);
            // Returning here leaves the caller's dictionary untouched, because the metadata entry
            // is only written further down.
            if (string.IsNullOrEmpty(metaJson))
            {
                Debug.Log("[CloudSave] Couldn't serialize meta data");
                callback?.Invoke(Result.Fail_Serialization);
                return;
            }

            // Overwriting instead of always calling Add keeps a dictionary that already carries
            // metadata, for example one reused from an earlier upload, from throwing a
            // duplicate-key exception.
            if (data.ContainsKey(SAVE_METADATA_KEY))
                data[SAVE_METADATA_KEY] = metaJson;
            else
                data.Add(SAVE_METADATA_KEY, metaJson);

            // The metadata JSON becomes a string value inside this outer JSON, so the uploaded
            // save is a single string holding every entry plus the nested metadata.
            var saveDataJson = GGJson.Serialize(data);
            if (string.IsNullOrEmpty(saveDataJson))
            {
                Debug.Log("[CloudSave] Save data couldn't be serialized");
                callback?.Invoke(Result.Fail_Serialization);
                return;
            }

            // SetData and SetDataPartially share the (key, value, onSuccess, onError) signature,
            // so one delegate variable selects which runs; the full write is the default.
            Action<string, string, Action, Action<GameBackendServiceException>> uploadData = GameBackend.PersistencyModule.SetData;
            if (isPartial)
            {
                Debug.Log("[CloudSave] Doing a partial save.");
                uploadData = GameBackend.PersistencyModule.SetDataPartially;
            }
            
            uploadData(SAVE_DATA_KEY, saveDataJson, () =>
            {
                Debug.Log("[CloudSave] Save is uploaded.");
                callback?.Invoke(Result.Success);
            }, ex =>
            {
                // The three fatal error types are checked first; any other backend error,
                // including one whose raw JSON cannot be parsed, reports Fail_BackendException.
                var shouldDeactivateDevice = ShouldDeactivatePlayer(ex);
                if (shouldDeactivateDevice)
                {
                    Debug.LogError($"[CloudSave] Fatal error. Deactivating device: {ex}");
                    callback?.Invoke(Result.Fail_DeactivedDevice);
                }
                else
                {
                    Debug.LogError($"[CloudSave] Exception while setting data to backend: {ex}");
                    callback?.Invoke(Result.Fail_BackendException);
                }
            });
        }

        /// <summary>
        /// Returns true only when the raw JSON parses into a result whose type equals one of three
        /// codes; for example {"result":{"status":"error","type":"ERROR_PLAYER_NOT_FOUND"}} gives
        /// true. Missing JSON, a missing result, an empty type or any other type gives false. The
        /// comparison is exact and case-sensitive.
        /// </summary>
        public static bool ShouldDeactivatePlayer(GameBackendServiceException ex)
        {
            // handle back end errors that falls under fatal exceptions
            // These errors indicate that the player was not mapped or the save data was removed from backend.

            if (string.IsNullOrEmpty(ex.rawAsJSON) == false)
            {
                var response = GGJson.Deserialize<BackendResponse>(ex.rawAsJSON);
                if (response != null)
                {
                    var hasData = response.result != null && string.IsNullOrEmpty(response.result.type) == false;
                    if (hasData)
                    {
                        var shouldDeactivate = response.result.type.Equals("ERROR_GAME_DATA_NOT_FOUND")
                                               || response.result.type.Equals("ERROR_INVALID_PLAYER_ID")
                                               || response.result.type.Equals("ERROR_PLAYER_NOT_FOUND");
                        return shouldDeactivate;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the stored save JSON string, or null when the key is absent so callers can stop
        /// before deserializing.
        /// </summary>
        public static string ExtractSaveDataFromRemoteData(Dictionary<string, string> remoteData)
        {
            if (remoteData.ContainsKey(SAVE_DATA_KEY) == false)
                return null;

            return remoteData[SAVE_DATA_KEY];
        }

        /// <summary>
        /// Takes a snapshot at call time, with DateTime.Now in local time; friendTag stays null
        /// when the database holds no FRIEND_TAG value.
        /// </summary>
        public static GGSaveMetaData CreateMetaData()
        {
            var metaData = new GGSaveMetaData();
            metaData.date        = DateTime.Now;
            metaData.stars       = LevelDataManager.TotalStarsEarned;
            metaData.dragonPower = LevelDataManager.GetTotalDragonPowerInAllCamps();
            metaData.appVersion  = global::BrataRen.Framework.Core.App.GGApp.AppVersion;
            metaData.friendTag   = LorraVex.GetDB().GetString("FRIEND_TAG", null);
            return metaData;
        }

        /// <summary>
        /// Returns null when the metadata entry is missing or does not deserialize. Local metadata
        /// is built fresh at this moment, and the whole remote dictionary is kept so
        /// ResolveMismatch can later pull the save entry out of it.
        /// </summary>
        public static GGCloudSaveMismatch CreateMismatchData(Dictionary<string, string> remoteData)
        {
            if (remoteData.ContainsKey(SAVE_METADATA_KEY) == false)
                return null;

            var remoteMetadata = GGJson.Deserialize<GGSaveMetaData>(remoteData[SAVE_METADATA_KEY]);
            if (remoteMetadata == null)
                return null;

            var mismatchData = new GGCloudSaveMismatch
                               {
                                   localMetadata  = CreateMetaData(),
                                   remoteMetadata = remoteMetadata,
                                   remoteData     = remoteData,
                               };
            return mismatchData;
        }


        /// <summary>
        /// UploadSaveData reports four of these values: Success, Fail_Serialization,
        /// Fail_DeactivedDevice and Fail_BackendException.
        /// </summary>
        public enum Result
        {
            Success,

            Fail_BackendException,
            Fail_DeactivedDevice,
            Fail_Serialization,
            Fail_NoRemoteData,
            Fail_MissingFiles,
            Fail_IO,
        }

        /// <summary>
        /// Mirrors the backend error body {"result":{"status":...,"type":...}}. Inside this class
        /// the name Result means the nested class, not the enum declared above.
        /// </summary>
        public class BackendResponse
        {
            public Result result;

            public class Result
            {
                public string status;
                public string type;
            }
        }
    }
}
