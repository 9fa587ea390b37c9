/*
 * Asks the backend, through a GameSparks log-event request, to repair the device mapping of the
 * current user, and records in PlayerPrefs whether that repair has been applied. ApplyFix is the
 * working path: it sends the request, walks the nested result/status/type reply and calls back
 * true when the account ends up active or no mapping was needed, false otherwise. Two integer
 * PlayerPrefs flags carry state across launches; their setters write to disk at once. As written,
 * ShouldApplyFix answers false for every exception, so the ApplyFix branches in
 * GGCloudSaveManager's error handlers are not taken.
 */
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using GameSparks.Core;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// handles the device mapping fix when player has a problem with backend authentication.
    /// </summary>
    public static class GGCloudSaveFix
    {
        /// <summary>
        /// PlayerPrefs key for the flag that SetDidApplyFix writes once a mapping request has been
        /// answered positively.
        /// </summary>
        private const string KEY_CLOUD_SAVE_FIX_APPLIED = "cloud_save_fix_applied";
        /// <summary>
        /// PlayerPrefs key read by canApplyFix and written by SetCanApplyFix.
        /// </summary>
        private const string KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH = "servogram_id_was_already_mapped_on_launch";
        /// <summary>
        /// Event key sent with the GameSparks request; the backend selects its handling by this
        /// name.
        /// </summary>
        private const string REQUEST_FIX_DEVICE_MAPPING = "fixDeviceMappings";
        /// <summary>
        /// Reply type meaning the backend found nothing to remap; ApplyFix treats it as success.
        /// </summary>
        private const string RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED = "WARNING_MAPPING_NOT_REQUIRED";
        /// <summary>
        /// Error type matched only by IsUserDataNotFoundException.
        /// </summary>
        private const string RESPONSE_TYPE_USER_DATA_NOT_FOUND = "ERROR_USER_DATA_NOT_FOUND";
        /// <summary>
        /// Both status and type must equal this lowercase value for the mapped-successfully branch.
        /// </summary>
        private const string RESPONSE_TYPE_OK = "ok";

        /// <summary>
        /// Stored as 1 or 0; a missing key reads as the default 0, so the flag is false until
        /// SetCanApplyFix(true) runs.
        /// </summary>
        private static bool canApplyFix => PlayerPrefs.GetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, 0) == 1;
        /// <summary>
        /// Same encoding as canApplyFix: only a stored 1 reads as true.
        /// </summary>
        private static bool didApplyFix => PlayerPrefs.GetInt(KEY_CLOUD_SAVE_FIX_APPLIED, 0) == 1;

        public static void OnLaunch(IPersistencyService db)
        {
        }

        public static void OnSuccessfullRequest()
        {
        }

        /// <summary>
        /// Returns false for every exception, so GGCloudSaveManager's activation and player-check
        /// error handlers always follow their no-fix branch.
        /// </summary>
        public static bool ShouldApplyFix(GameBackendServiceException ex)
        {
            return false;
        }

        /// <summary>
        /// Each path ends in one callback invocation. True comes from only two cases: status and
        /// type "ok" with both data flags present (the callback then receives isActive), or the
        /// mapping-not-required warning. Error responses, unknown types, missing fields and parse
        /// exceptions all give false.
        /// </summary>
        public static void ApplyFix(Action<bool> callback)
        {
            var request = new LogEventRequest();
            if (request != null)
            {
                Debug.Log("[CloudSave_DeviceMapping] Sending device mapping request");

                // The user service ID is sent as the servogramUserID attribute so the backend can
                // find the mapping to repair.
                var servogramId = LorraVex.GetUserService().GetUserID();
                request.SetEventKey(REQUEST_FIX_DEVICE_MAPPING)
                       .SetEventAttribute("servogramUserID", servogramId)
                       .Send(response =>
                             {
                                 Debug.Log("[CloudSave_DeviceMapping] Response: " + response.JSONString);
                                 if (response.HasErrors == false)
                                 {
                                     try
                                     {
                                         // If "result" or either of its strings is missing, the
                                         // following calls throw on null; the catch below turns
                                         // that into callback(false).
                                         var result = response.ScriptData.GetGSData("result");
                                         var status = result.GetString("status");
                                         var type   = result.GetString("type");

                                         // Type is considered only when status is "ok": status
                                         // "ok" with type "ok" inspects the data block, status
                                         // "ok" with the warning type succeeds, and any other
                                         // status falls through to the error path.
                                         if (status.Equals(RESPONSE_TYPE_OK))
                                         {
                                             if (type.Equals(RESPONSE_TYPE_OK))
                                             {
                                                 // mapped properly now fetch the data again
                                                 var data         = result.GetGSData("data");
                                                 var wasDataFound = data.GetBoolean("dataSynced");
                                                 var isActive     = data.GetBoolean("isActive");
                                                 // GetBoolean gives nullable values; if either is
                                                 // absent the branch is skipped, the applied flag is
                                                 // not set and the code falls through to
                                                 // callback(false).
                                                 if (wasDataFound != null && isActive != null)
                                                 {
                                                     Debug.Log("[CloudSave_DeviceMapping] Successfully mapped devices");

                                                     // The flag is written before the analytics step, so
                                                     // an exception thrown by the Android calls still
                                                     // leaves the fix recorded even though the catch then
                                                     // reports false.
                                                     SetDidApplyFix(true);
                                                     
                                                     // The migration analytics event is sent only when
                                                     // the backend reports the data as synced; it reads
                                                     // an Android ID through Unity's Java bridge using
                                                     // the current activity.
                                                     if (wasDataFound == true)
                                                     {
                                                         AndroidJavaClass up =
                                                             new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                                                         AndroidJavaObject currentActivity =
                                                             up.GetStatic<AndroidJavaObject>("currentActivity");
                                                         AndroidJavaClass jc =
                                                             new AndroidJavaClass("com.brataren.utilitylibrary.Utilities");
                                                         string androidId = jc.CallStatic<string>("GetAndroidID", currentActivity);
                                                         // A missing Facebook profile gives an empty ID, so
                                                         // the analytics call always gets a non-null string.
                                                         string fbID = LorraVex.GetFacebookAdapter().GetMe()?.Id;
                                                         if (fbID == null) {
                                                             fbID = string.Empty;
                                                         }
                                                         GGAnalyticsHelper.SendCloudMigrateEvent(androidId, fbID);
                                                     }

                                                     // Reports the backend's isActive rather than plain
                                                     // success: a completed mapping with isActive false
                                                     // gives false, and GGCloudSaveManager then
                                                     // deactivates.
                                                     callback?.Invoke(isActive.Value);
                                                     return;
                                                 }
                                             }
                                             else if (type.Equals(RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED))
                                             {
                                                 Debug.Log("[CloudSave_DeviceMapping] Mapping is not required");

                                                 // Recorded as applied even though no remapping was
                                                 // performed, because the backend reported none was
                                                 // needed.
                                                 SetDidApplyFix(true);

                                                 callback?.Invoke(true);
                                                 return;
                                             }
                                         }

                                         // Reached when status is not "ok", type is neither known
                                         // value, or the "ok" branch lacked one of its data flags.
                                         Debug.Log("[CloudSave_DeviceMapping] Error with response");
                                         callback?.Invoke(false);
                                     }
                                     catch (Exception ex)
                                     {
                                         Debug.LogError(
                                             $"[CloudSave_DeviceMapping] Exception while parsing response: {ex}");
                                         callback?.Invoke(false);
                                     }
                                 }
                                 else
                                 {
                                     Debug.Log(
                                         $"[CloudSave_DeviceMapping] Response has errors: {response.JSONString}");
                                     callback?.Invoke(false);
                                 }
                             }
                            );
            }
            else
            {
                Debug.Log("[CloudSave_DeviceMapping] GS request is null");
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Calls PlayerPrefs.Save so the flag is on disk at once instead of waiting for an orderly
        /// shutdown.
        /// </summary>
        private static void SetCanApplyFix(bool val)
        {
            PlayerPrefs.SetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, val ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same write-and-save pattern as SetCanApplyFix, for the applied flag.
        /// </summary>
        private static void SetDidApplyFix(bool val)
        {
            PlayerPrefs.SetInt(KEY_CLOUD_SAVE_FIX_APPLIED, val ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Parses the raw error JSON the same way GGCloudHandler.ShouldDeactivatePlayer does, but
        /// matches only ERROR_USER_DATA_NOT_FOUND; anything unparsable or typeless gives false.
        /// </summary>
        private static bool IsUserDataNotFoundException(GameBackendServiceException ex)
        {
            if (string.IsNullOrEmpty(ex.rawAsJSON) == false)
            {
                var response = GGJson.Deserialize<GGCloudHandler.BackendResponse>(ex.rawAsJSON);
                if (response != null)
                {
                    var hasData = response.result != null && string.IsNullOrEmpty(response.result.type) == false;
                    if (hasData)
                    {
                        return response.result.type.Equals(RESPONSE_TYPE_USER_DATA_NOT_FOUND);
                    }
                }
            }

            return false;
        }
    }
}
