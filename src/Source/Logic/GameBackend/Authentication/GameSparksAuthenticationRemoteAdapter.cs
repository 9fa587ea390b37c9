/*
 * Authenticates the device with GameSparks, waiting for the SDK to become available if needed, and
 * keeps the device ID stable by saving it locally on first use and sending the saved one on later
 * requests. A successful response records the player ID, starts a one-time backend event linking
 * that player to the user ID from IUserService, and then calls the success callback without
 * waiting for that event's reply. Callbacks are held in fields between Authenticate and the
 * asynchronous response, and IsPlayerActive asks a backend event for the player's active state.
 */
using BrataRen.Framework.Services.Database;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Authentication adapter for GameSparks
    /// </summary>
    internal class GameSparksAuthenticationRemoteAdapter : IAuthenticationRemoteAdapter
    {
        /// <summary>
        /// These fields carry the callbacks from Authenticate to the deferred _authenticate and to
        /// the response handler; a second Authenticate call replaces them, so only the latest pair
        /// is invoked.
        /// </summary>
        private System.Action _onSuccess;
        private System.Action<GameBackendServiceException> _onError;

        public GameSparksAuthenticationRemoteAdapter()
        {
        }

        public bool IsAuthenticated
        {
            get { return GameSparks.Core.GS.Authenticated; }
        }

        public string PlayerId
        {
            get; private set;
        }

        public void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError)
        {
            _onSuccess = onSuccess;
            _onError = onError;

            // When the SDK is ready, the attempt runs straight away; otherwise _authenticate is
            // assigned as the SDK's availability handler, replacing any handler set before, and is
            // called with the reported availability.
            if (GameSparks.Core.GS.Available)
            {
                this._authenticate(true);
            }
            else
            {
                GameSparks.Core.GS.GameSparksAvailable = _authenticate;
            }
        }

        #region private methods

        private void _authenticate(bool isAvailable)
        {
            // If either callback passed to Authenticate was null, the attempt is dropped after
            // logging, since neither outcome could be reported.
            if (_onSuccess == null || _onError == null)
            {
                GameBackendService.Log("You should have defined onSuccess and onError actions.");
                return;
            }

            // A false availability report fails the attempt, but the handler stays assigned, so a
            // later report calls this method again with the same stored callbacks.
            if (!isAvailable)
            {
                _onError(new GameBackendServiceException("GameSparks core is not available yet!"));
                return;
            }

            var storedDeviceID = GameBackendServiceUtils.GetStoredDeviceID();
            var currentDeviceID = GameSparks.Core.GS.Instance.GSPlatform.DeviceId;

            // First run with no saved ID: the SDK's current device ID is persisted under
            // gamesparksDeviceID and adopted, unless it is null or no database is reachable, in
            // which case nothing is saved and the request keeps its own device ID.
            if (storedDeviceID == null)
            {
                GameBackendService.Log("Device ID is not stored locally, will try to save it now");

                if (currentDeviceID == null)
                {
                    // Better not to save it like this
                    GameBackendService.Log("Current device ID is null, which is weird. Won't save it like this");
                }
                else
                {
                    var db = GameBackendServiceUtils.GetLocalDBProvider();
                    if (db == null)
                    {
                        GameBackendService.Log("Can't save the device ID because the DB instance is null");
                    }
                    else
                    {
                        db.SetString("gamesparksDeviceID", currentDeviceID, true);
                        GameBackendService.Log("Saved the device ID");
                        storedDeviceID = currentDeviceID;
                    }
                }
            }
            else if (!storedDeviceID.Equals(currentDeviceID))
            {
                GameBackendService.Log("Device ID seems to be changed for some reason, but will still use the stored one for the DeviceAuthenticationRequest");
                GameBackendService.Log("Stored device ID: " + storedDeviceID + " | current device ID: " + currentDeviceID);
            }

            // This check reads the adapter name from the framework context; when it reports
            // authenticated, no request is sent, PlayerId and the user mapping are left untouched,
            // and success is reported at once.
            if (GameBackendServiceUtils.IsAuthenticated())
            {
                GameBackendService.Log("Already authenticated with GameSparks, so won't try to do another DeviceAuthenticationRequest");
                _onSuccess();
            }
            else
            {
                var authRequest = new ModifiedDeviceAuthentication();

                // With no saved ID, or an empty one, the request goes out with whatever device ID
                // it already carries.
                if (!String.IsNullOrEmpty(storedDeviceID))
                {
                    GameBackendService.Log("There is a device ID stored locally, so will use it to complete the DeviceAuthenticationRequest");
                    authRequest.SetDeviceId(storedDeviceID);
                }

                authRequest.Send(this._textAuthResponse);
            }
        }

        internal class ModifiedDeviceAuthentication : DeviceAuthenticationRequest
        {
            public ModifiedDeviceAuthentication()
            {
            }

            /// <summary>
            /// The key is removed before being added again, so the request ends up with the given
            /// ID whether or not one was already present.
            /// </summary>
            public void SetDeviceId(String deviceID)
            {
                JSONData.Remove("deviceId");
                JSONData.Add("deviceId", deviceID);
            }
        }

        /// <summary>
        /// Sends the linking event at most once per install when a database is reachable: the
        /// gamesparksServogramMappingSucceeded flag is set only after the backend accepts the
        /// event, so a failed or skipped attempt is retried on the next authentication response.
        /// Without a database the flag can be neither read nor written, and the event is sent every
        /// time.
        /// </summary>
        private void _setServogramUserIDMapping(IPersistencyService db, bool newUser)
        {
            if (db != null)
            {
                var alreadyMapped = db.GetBool("gamesparksServogramMappingSucceeded");
                if (alreadyMapped)
                {
                    GameBackendService.Log("GameSparks Player is already mapped with Servogram User");
                    return;
                }

                GameBackendService.Log("GameSparks Player is not mapped with Servogram User yet. This will be done now (for the first and only time).");
            }
            else
            {
                GameBackendService.Log("Could not verify whether GameSparls Player is mapped with Servogram user or not; so will do the mapping just to be sure.");
            }

            // A null user ID, which GetServogramUserID also returns when the user service throws,
            // skips the event and leaves the flag unset.
            var servogramUserID = GameBackendServiceUtils.GetServogramUserID();
            if (servogramUserID == null)
            {
                GameBackendService.Log("Failed to map Servogram User ID with the GameSparks ID. Will try next time.");
            }
            else
            {
                // Nobody waits for this reply. The newUser flag travels as bool.ToString text,
                // True or False.
                new LogEventRequest()
                    .SetEventKey("mapUserWithServogram")
                    .SetEventAttribute("servogramUserID", servogramUserID)
                    .SetEventAttribute("newUser", newUser.ToString())
                    .Send((response) =>
                    {
                        // Only an error-free reply sets the flag; backend errors are just logged.
                        if (!response.HasErrors)
                        {
                            GameBackendService.Log("Successfully mapped Servogram User ID with the GameSparks ID. Response: " + response.JSONString);
                            if (db != null)
                            {
                                db.SetBool("gamesparksServogramMappingSucceeded", true, true);
                            }
                            else
                            {
                                GameBackendService.Log("DB is not ready; so cannot save the mapping status.");
                            }
                        }
                        else
                        {
                            GameBackendService.Log("Failed to map Servogram User ID with the GameSparks ID due to an error from the backend. Error details: " + response.Errors.JSON);
                        }
                    });
            }
        }

        /// <summary>
        /// Fails through onError without contacting the backend when GameSparks reports no
        /// authentication or the user ID is null; backend errors also arrive through onError, with
        /// the raw error JSON attached.
        /// </summary>
        public void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError)
        {
            if (!this.IsAuthenticated)
            {
                onError(new GameBackendServiceException("Device must be authenticated before checking whether the user is active or not."));
                return;
            }

            var servogramUserID = GameBackendServiceUtils.GetServogramUserID();
            if (servogramUserID == null)
            {
                onError(new GameBackendServiceException("Failed to tell whether the player is active or not; because Servogram User ID is null."));
                return;
            }

            new LogEventRequest()
                .SetEventKey("isPlayerActive")
                .SetEventAttribute("servogramUserID", servogramUserID)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        // A missing isActive value counts as inactive, so the player is then
                        // reported inactive with the reason string read from the same data object.
                        if (response.ScriptData.GetGSData("result").GetGSData("data").GetBoolean("isActive").GetValueOrDefault(false))
                        {
                            onSuccess(true, null);
                        }
                        else
                        {
                            string reason = response.ScriptData.GetGSData("result").GetGSData("data").GetString("reason");
                            onSuccess(false, reason);
                        }
                    }
                    else
                    {
                        onError(new GameBackendServiceException("Failed to tell whether the player is active or not due to an error from the backend. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Handles the reply to the device request: on success it records the player ID, starts the
        /// user mapping and then reports success; on failure it passes the backend error JSON to
        /// the stored error callback.
        /// </summary>
        private void _textAuthResponse(AuthenticationResponse response)
        {
            if (!response.HasErrors)
            {
                GameBackendService.Log("Authentication succeeded.");
                var db = GameBackendServiceUtils.GetLocalDBProvider();

                if (db != null)
                {
                    try
                    {
                        // PlayerId is set only when a database is reachable, so without one it
                        // keeps its previous value.
                        PlayerId = response.BaseData.GetString("userId"); // in case we will need it at a later time

                        // The first player ID seen is saved and never overwritten; a later,
                        // different ID is only logged.
                        if (!db.HasKey("gamesparksPlayerID"))
                        {
                            try
                            {
                                GameBackendService.Log("Saving GameSparks Player ID to the local database. Player ID is: " + this.PlayerId);
                                db.SetString("gamesparksPlayerID", this.PlayerId, true);
                            }
                            catch (Exception e)
                            {
                                GameBackendService.Log("Could not save GameSparks Player ID to the local database. Error details: " + e.Message);
                            }
                        }
                        else
                        {
                            var gameSparksDeviceAuthPlayerID = db.GetString("gamesparksPlayerID");
                            GameBackendService.Log("Stored GameSparks Player ID is: " + gameSparksDeviceAuthPlayerID);
                            if (gameSparksDeviceAuthPlayerID != PlayerId)
                            {
                                GameBackendService.Log("GameSparks Player ID found in the response is: " + this.PlayerId);
                                GameBackendService.Log("Stored GameSparks Player ID is different from the one found in the response. This is not normal.");
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        GameBackendService.Log("Could not read GameSparks Player ID from the response. Error details: " + e.Message);
                    }
                }

                // Starts true, so a missing or unreadable newPlayer field counts as a new player;
                // for example, newPlayer false gives newUser false, and the mapping sends False.
                bool? newUser = true;
                try
                {
                    newUser = response.BaseData.GetBoolean("newPlayer");
                }
                catch (Exception e)
                {
                    GameBackendService.Log("Could not read GameSparks newPlayer from the response. Error details: " + e.Message);
                }

                // The mapping runs even with a null database, and its request is only sent here,
                // not awaited, before success is reported.
                this._setServogramUserIDMapping(db, newUser == null || newUser.Value);

                _onSuccess();
            }
            else
            {
                GameBackendService.Log("Authentication failed! Error details: " + response.Errors.JSON);

                _onError(new GameBackendServiceException("Authentication failed! Error details: " + response.Errors.JSON, response.Errors.JSON));
            }
        }
        #endregion
    }
}
