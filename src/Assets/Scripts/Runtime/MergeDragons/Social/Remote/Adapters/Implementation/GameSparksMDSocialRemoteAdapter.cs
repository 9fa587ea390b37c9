/*
 * Sends social-feature requests (profiles, camp data, friends, blocking, gifts) to server-side
 * GameSparks events and turns each reply into a typed response object. Each public method
 * serializes its request object with Json.NET and sends it as the single "requestData" attribute
 * of a LogEventRequest under a fixed event key. The outcome reaches the caller only through the
 * request's SuccessCallback or ErrorCallback, from inside the response lambda. On success, the
 * payload at ScriptData result.data.responseData is deserialized and the result's status and type
 * strings are copied onto it; on failure, the Errors JSON is wrapped in a
 * GameBackendServiceException. The only state shared across calls is the logger, so calls need no
 * set order and may overlap.
 */
using Newtonsoft.Json;
using System;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Implements IMDSocialRemoteAdapter on the GameSparks request API. Every method takes a
    /// request object that carries both the data to send and the two callbacks that receive the
    /// outcome. No method returns a value, and backend errors are handed to ErrorCallback instead
    /// of being thrown.
    /// </summary>
    public class GameSparksMDSocialRemoteAdapter : IMDSocialRemoteAdapter
    {
        /// <summary>
        /// One log writer for the instance, used by every success path except GetPlayerCampData's
        /// and by every inline error path; call&lt;T&gt; logs successes but passes errors on
        /// without logging them. The inline methods tag their lines with the C# method name through
        /// nameof, while call&lt;T&gt; tags its lines with the event key.
        /// </summary>
        private readonly LogWriter logger = GGLogger.GetLogWriter<GameSparksMDSocialRemoteAdapter>(false);

        #region IMDSocialRemoteAdapter

        /// <summary>
        /// Sends the request to the backend event mdSocialEnableSocialModuleForPlayer and hands an
        /// EnableSocialModuleForPlayerResponse to i_request.SuccessCallback. The other inline
        /// methods below repeat the same steps and differ in event key and response type. This is
        /// the only method that reads the payload through JSON.Clone() as string instead of plain
        /// JSON.
        /// </summary>
        public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request)
        {
            // The whole request object becomes one JSON string rather than separate GameSparks
            // attributes. Adding a serializable property to the request type therefore changes
            // what is sent without any edit here.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            // Send takes a callback, and this method does not wait for it. The lambda runs when
            // GameSparks delivers the LogEventResponse, and it is the only place where either of
            // the request's callbacks is invoked.
            new LogEventRequest()
                .SetEventKey("mdSocialEnableSocialModuleForPlayer")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        // Logs the full result object, including status, type and data, before any
                        // parsing. The raw reply is therefore in the log even if the
                        // deserialization below throws.
                        logger.Info($"Finished calling {nameof(EnableSocialModuleForPlayer)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The payload sits three levels down: ScriptData, then result, then data,
                        // then responseData. Here it is read with Clone() as string; the note
                        // above explains how that form differs from .JSON in keeping enclosing
                        // quote marks. If parsing throws, the exception leaves the lambda before
                        // either callback runs, so the caller hears nothing.
                        var enableSocialModuleForPlayerResponse = JsonConvert.DeserializeObject<EnableSocialModuleForPlayerResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON.Clone() as string);
                        // Status and type are not read from responseData. They come from the
                        // enclosing result object and are written after parsing, which overwrites
                        // anything the deserializer put in those properties. For a result such as
                        // {"status":"s","type":"t","data":{"responseData":{}}}, the response ends
                        // with Status "s" and Type "t".
                        enableSocialModuleForPlayerResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        enableSocialModuleForPlayerResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // Success is reported only after Status and Type have been assigned, so
                        // the handler sees both already taken from the result object.
                        i_request.SuccessCallback(enableSocialModuleForPlayerResponse);
                    }
                    else
                    {
                        // HasErrors is true when GameSparks returned an Errors object. That object
                        // is logged at Info level, the same level used for successes, so log level
                        // alone does not separate failures from successes.
                        logger.Info($"Finished calling {nameof(EnableSocialModuleForPlayer)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        // The message embeds the Errors JSON for readability, and the same raw
                        // JSON goes in as the second constructor argument. Handlers can read the
                        // original error object without parsing the message. No response object is
                        // built on this path.
                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(EnableSocialModuleForPlayer)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Fetches a player profile through the event key mdSocialGetPlayerProfile, which lacks the
        /// ByID suffix of the method name. The log lines use the method name, so the key and the
        /// log text have to be matched by hand when tracing a call.
        /// </summary>
        public void GetPlayerProfileByID(GetPlayerProfileByIDGBSRequest i_request)
        {
            // Whatever fields the request type exposes travel inside the single requestData
            // string, not as separate event attributes.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            // The event key and the attribute name are plain string literals. A typo in either
            // compiles without complaint and only shows up when the event runs.
            new LogEventRequest()
                .SetEventKey("mdSocialGetPlayerProfile")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByID)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Reads responseData with plain .JSON, as every method except
                        // EnableSocialModuleForPlayer does, and parses it into
                        // GetPlayerProfileByIDGBSResponse.
                        var getPlayerProfileByIDResponse = JsonConvert.DeserializeObject<GetPlayerProfileByIDGBSResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        // Because status and type are taken from result after parsing, any Status
                        // or Type fields inside responseData itself are overwritten.
                        getPlayerProfileByIDResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getPlayerProfileByIDResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // Runs from the response lambda, not from this method's own body, so the
                        // caller's handler executes whenever GameSparks delivers the reply.
                        i_request.SuccessCallback(getPlayerProfileByIDResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByID)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        // The exception object is passed to ErrorCallback, not thrown. A caller
                        // that supplies an ErrorCallback which does nothing sees no sign of the
                        // failure.
                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetPlayerProfileByID)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Looks up profiles in one round trip through the event mdSocialGetPlayerProfileList,
        /// which lacks the ByID part of the method name. Whatever the request holds goes in one
        /// requestData string, and at most one SuccessCallback or ErrorCallback call follows, not
        /// one call per entry.
        /// </summary>
        public void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetPlayerProfileList")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        // As in the single-profile lookup, the whole result object is written in
                        // one Info line, so the size of this log line grows with the size of the
                        // reply.
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByIDList)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parses the single responseData payload into one
                        // GetPlayerProfileByIDListGBSResponse, which then carries whatever list
                        // the server placed there.
                        var getPlayerProfileByIDListResponse = JsonConvert.DeserializeObject<GetPlayerProfileByIDListGBSResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        // Status and Type apply to the reply as a whole, not to individual entries
                        // in the list.
                        getPlayerProfileByIDListResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getPlayerProfileByIDListResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getPlayerProfileByIDListResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByIDList)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetPlayerProfileByIDList)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Looks up a profile through mdSocialGetPlayerProfileByTag. Apart from the key and the
        /// GetPlayerProfileByTagGBSResponse type, the steps match GetPlayerProfileByID. A change to
        /// the reply layout has to be made in every method that reads result.data.responseData,
        /// including call&lt;T&gt;.
        /// </summary>
        public void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request)
        {
            // Serialization happens on the calling thread before Send, so the request is captured
            // as it stands at this moment; changes made to its fields afterwards are not sent.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetPlayerProfileByTag")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByTag)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The GBS-suffixed response types used by the profile lookups are parsed
                        // the same way as the other response types; the suffix makes no difference
                        // to this code.
                        var getPlayerProfileByTagResponse = JsonConvert.DeserializeObject<GetPlayerProfileByTagGBSResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        getPlayerProfileByTagResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getPlayerProfileByTagResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // The handler receives the parsed object with Status and Type already
                        // overwritten from result.
                        i_request.SuccessCallback(getPlayerProfileByTagResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetPlayerProfileByTag)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        // Built the same way as in every inline method, with the failing method's
                        // name in the message, so messages from different social calls can be told
                        // apart.
                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetPlayerProfileByTag)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request through mdSocialUpdatePlayerProfileCampName and reports the reply as
        /// UpdatePlayerProfileCampNameResponse. The class keeps no local copy of any profile, so
        /// nothing held here changes; the caller has to act on the callback.
        /// </summary>
        public void UpdatePlayerProfileCampName(UpdatePlayerProfileCampNameRequest i_request)
        {
            // Serialized in full like every other request; the method sends no extra attribute of
            // its own.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialUpdatePlayerProfileCampName")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfileCampName)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Update calls parse a responseData payload too, so the reply to an update
                        // is expected in the same result.data.responseData layout as the replies
                        // to lookups.
                        var updatePlayerProfileCampNameResponse = JsonConvert.DeserializeObject<UpdatePlayerProfileCampNameResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        updatePlayerProfileCampNameResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        updatePlayerProfileCampNameResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // Success here means only that the event returned no Errors object. What
                        // the update did is described by the parsed response and its Status.
                        i_request.SuccessCallback(updatePlayerProfileCampNameResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfileCampName)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(UpdatePlayerProfileCampName)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Uses the event key mdSocialUpdatePlayerProfilePicture, which drops the URL suffix of the
        /// method name. A log search by event key will not find this method's Info lines, which are
        /// tagged UpdatePlayerProfilePictureURL.
        /// </summary>
        public void UpdatePlayerProfilePictureURL(UpdatePlayerProfilePictureURLRequest i_request)
        {
            // Json.NET escapes quotes and backslashes in string fields as part of serialization,
            // so requestData holds a single JSON document whatever text the request carries.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialUpdatePlayerProfilePicture")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfilePictureURL)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into UpdatePlayerProfilePictureURLResponse with plain .JSON, like
                        // the other update calls.
                        var updatePlayerProfilePictureURLResponse = JsonConvert.DeserializeObject<UpdatePlayerProfilePictureURLResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        updatePlayerProfilePictureURLResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        updatePlayerProfilePictureURLResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(updatePlayerProfilePictureURLResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfilePictureURL)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(UpdatePlayerProfilePictureURL)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request to mdSocialUpdatePlayerProfileCampData. The class does not sequence
        /// calls, so a caller that wants a later GetPlayerCampData to follow this update has to
        /// wait for this method's SuccessCallback before issuing it.
        /// </summary>
        public void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request)
        {
            // The serialized string is the only payload; the event key alone tells the server
            // which operation to run.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialUpdatePlayerProfileCampData")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfileCampData)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The reply is parsed into UpdatePlayerProfileCampDataResponse and
                        // returned to the caller; no camp data is stored in this class.
                        var updatePlayerProfileCampDataResponse = JsonConvert.DeserializeObject<UpdatePlayerProfileCampDataResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        updatePlayerProfileCampDataResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        updatePlayerProfileCampDataResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(updatePlayerProfileCampDataResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerProfileCampData)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(UpdatePlayerProfileCampData)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request through mdSocialUpdatePlayerMetaProfile and returns an
        /// UpdatePlayerMetaProfileResponse. The steps match the other update calls.
        /// </summary>
        public void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialUpdatePlayerMetaProfile")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerMetaProfile)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The same three-level path into result.data.responseData, read with plain
                        // .JSON.
                        var updatePlayerMetaProfileResponse = JsonConvert.DeserializeObject<UpdatePlayerMetaProfileResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        updatePlayerMetaProfileResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        updatePlayerMetaProfileResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // The callback comes from the request object, so every call brings its own
                        // handler. Overlapping calls do not share handlers, even when their
                        // replies arrive out of order.
                        i_request.SuccessCallback(updatePlayerMetaProfileResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(UpdatePlayerMetaProfile)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        // The raw Errors JSON is passed twice, once inside the message and once as
                        // its own argument.
                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(UpdatePlayerMetaProfile)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Reads camp data through mdSocialGetPlayerCampData. It is the only inline method that
        /// writes no Info line on success, so only failures of this call show up in the log.
        /// </summary>
        public void GetPlayerCampData(GetPlayerCampDataRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetPlayerCampData")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        // With no success log before it, a parse failure here leaves no copy of
                        // the raw reply in the log from this class.
                        var getPlayerCampDataResponse = JsonConvert.DeserializeObject<GetPlayerCampDataResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        // Status and type are still copied from result even though the reply is
                        // not logged.
                        getPlayerCampDataResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getPlayerCampDataResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getPlayerCampDataResponse);
                    }
                    else
                    {
                        // The error path still logs, so failed camp-data reads are visible even
                        // though successful ones are not.
                        logger.Info($"Finished calling {nameof(GetPlayerCampData)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetPlayerCampData)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Uses its own event key, mdSocialAddPlayerAsFriend, which is separate from
        /// mdSocialSendFriendRequest. In this class the two differ only in key and response type,
        /// so any difference in their effect is decided by the server-side events.
        /// </summary>
        public void AddPlayerAsFriend(AddPlayerAsFriendRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialAddPlayerAsFriend")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(AddPlayerAsFriend)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into AddPlayerAsFriendResponse.
                        var addPlayerAsFriendResponse = JsonConvert.DeserializeObject<AddPlayerAsFriendResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        addPlayerAsFriendResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        addPlayerAsFriendResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(addPlayerAsFriendResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(AddPlayerAsFriend)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(AddPlayerAsFriend)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request to mdSocialSendFriendRequest and returns a SendFriendRequestResponse.
        /// Sending the same request twice sends two events and produces two callbacks; nothing here
        /// removes repeats.
        /// </summary>
        public void SendFriendRequest(SendFriendRequestRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialSendFriendRequest")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(SendFriendRequest)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into SendFriendRequestResponse, with Status and Type filled from
                        // result on the next lines.
                        var sendFriendRequestResponse = JsonConvert.DeserializeObject<SendFriendRequestResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        sendFriendRequestResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        sendFriendRequestResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(sendFriendRequestResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(SendFriendRequest)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(SendFriendRequest)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the reply to a friend request through mdSocialRespondFriendRequest. Whatever
        /// choice the request carries travels inside requestData; this method does not inspect it.
        /// </summary>
        public void RespondFriendRequest(RespondFriendRequestRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialRespondFriendRequest")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(RespondFriendRequest)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into RespondFriendRequestResponse.
                        var respondFriendRequestResponse = JsonConvert.DeserializeObject<RespondFriendRequestResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        respondFriendRequestResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        respondFriendRequestResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // Handlers that refresh friend or request lists have to do so from this
                        // callback, because the adapter keeps no lists to update.
                        i_request.SuccessCallback(respondFriendRequestResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(RespondFriendRequest)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(RespondFriendRequest)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request to mdSocialBlockPlayer. The adapter keeps no block list, so calling
        /// BlockPlayer twice for the same player sends two events; any handling of repeats is left
        /// to the server.
        /// </summary>
        public void BlockPlayer(BlockPlayerRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialBlockPlayer")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(BlockPlayer)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into BlockPlayerResponse.
                        var blockPlayerResponse = JsonConvert.DeserializeObject<BlockPlayerResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        blockPlayerResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        blockPlayerResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(blockPlayerResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(BlockPlayer)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(BlockPlayer)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// The counterpart event mdSocialUnblockPlayer follows the same steps as BlockPlayer.
        /// Nothing here checks that the player was blocked before the request is sent.
        /// </summary>
        public void UnblockPlayer(UnblockPlayerRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialUnblockPlayer")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(UnblockPlayer)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into UnblockPlayerResponse.
                        var unblockPlayerResponse = JsonConvert.DeserializeObject<UnblockPlayerResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        unblockPlayerResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        unblockPlayerResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(unblockPlayerResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(UnblockPlayer)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(UnblockPlayer)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends the request to mdSocialRemoveFriend. Like the other friend calls, it takes effect
        /// on the server only, and the outcome arrives through the request's callbacks.
        /// </summary>
        public void RemoveFriend(RemoveFriendRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialRemoveFriend")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(RemoveFriend)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into RemoveFriendResponse.
                        var removeFriendResponse = JsonConvert.DeserializeObject<RemoveFriendResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        removeFriendResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        removeFriendResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(removeFriendResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(RemoveFriend)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(RemoveFriend)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Sends a gift through mdSocialSendGift. The gift details travel in requestData, and the
        /// server's answer comes back as SendGiftResponse.
        /// </summary>
        public void SendGift(SendGiftRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialSendGift")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(SendGift)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into SendGiftResponse with plain .JSON.
                        var sendGiftResponse = JsonConvert.DeserializeObject<SendGiftResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        sendGiftResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        sendGiftResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        // The only sign that the gift was accepted is this callback together with
                        // the Status copied from result.
                        i_request.SuccessCallback(sendGiftResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(SendGift)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(SendGift)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Reads friend lists through mdSocialGetFriendLists. Nothing is cached, so every call is a
        /// new server round trip.
        /// </summary>
        public void GetFriendLists(GetFriendListsRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetFriendLists")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetFriendLists)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The whole reply, however many lists it holds, is parsed into one
                        // GetFriendListsResponse.
                        var getFriendListsResponse = JsonConvert.DeserializeObject<GetFriendListsResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        getFriendListsResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getFriendListsResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getFriendListsResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetFriendLists)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetFriendLists)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Reads gift lists through mdSocialGetGiftLists, following the same steps as
        /// GetFriendLists.
        /// </summary>
        public void GetGiftLists(GetGiftListsRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetGiftLists")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetGiftLists)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into GetGiftListsResponse.
                        var getGiftListsResponse = JsonConvert.DeserializeObject<GetGiftListsResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        getGiftListsResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getGiftListsResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getGiftListsResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetGiftLists)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetGiftLists)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Answers a single gift request through mdSocialRespondGiftRequest. RespondGiftRequestBulk
        /// sends to a separate event key and runs through call&lt;T&gt;.
        /// </summary>
        public void RespondGiftRequest(RespondGiftRequestRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialRespondGiftRequest")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(RespondGiftRequest)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into RespondGiftRequestResponse.
                        var respondGiftRequestResponse = JsonConvert.DeserializeObject<RespondGiftRequestResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        respondGiftRequestResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        respondGiftRequestResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(respondGiftRequestResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(RespondGiftRequest)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(RespondGiftRequest)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// The only public method that delegates to call&lt;T&gt;, passing its callbacks straight
        /// through. Through call&lt;T&gt; it gains the null check on the parsed response and logs
        /// under the event key mdSocialRespondGiftRequestBulk, but its failures are not written to
        /// the log.
        /// </summary>
        public void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request)
        {
            // Serialization stays in the caller, so call<T> receives a finished JSON string and
            // never sees the request object.
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            // The type argument sets what responseData is parsed into. i_request.SuccessCallback
            // has to accept a RespondGiftRequestBulkResponse for the method-group conversion to
            // Action<T> to compile.
            call<RespondGiftRequestBulkResponse>(
                "mdSocialRespondGiftRequestBulk",
                requestDataStr,
                i_request.SuccessCallback,
                i_request.ErrorCallback);
        }

        /// <summary>
        /// Reads pending friend requests through mdSocialGetFriendRequests. This is a different
        /// event from mdSocialGetFriendLists.
        /// </summary>
        public void GetFriendRequests(GetFriendRequestsRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetFriendRequests")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetFriendRequests)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // The local named getFriendListsResponse holds a
                        // GetFriendRequestsResponse, not a GetFriendListsResponse; the name has no
                        // effect on behavior.
                        var getFriendListsResponse = JsonConvert.DeserializeObject<GetFriendRequestsResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        getFriendListsResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getFriendListsResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getFriendListsResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetFriendRequests)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetFriendRequests)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        /// <summary>
        /// Asks mdSocialGetRandomFriendSuggestions for suggestions. Nothing is cached here, so
        /// every call goes to the server and returns a new GetRandomFriendSuggestionsResponse.
        /// </summary>
        public void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request)
        {
            string requestDataStr = JsonConvert.SerializeObject(i_request);

            new LogEventRequest()
                .SetEventKey("mdSocialGetRandomFriendSuggestions")
                .SetEventAttribute("requestData", requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        logger.Info($"Finished calling {nameof(GetRandomFriendSuggestions)}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // Parsed into GetRandomFriendSuggestionsResponse.
                        var getRandomFriendSuggestionsResponse = JsonConvert.DeserializeObject<GetRandomFriendSuggestionsResponse>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);
                        getRandomFriendSuggestionsResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        getRandomFriendSuggestionsResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(getRandomFriendSuggestionsResponse);
                    }
                    else
                    {
                        logger.Info($"Finished calling {nameof(GetRandomFriendSuggestions)} with error: " +
                                        $"\n\t- Error Response: {response.Errors.JSON}");

                        i_request.ErrorCallback(new GameBackendServiceException($"Finished calling {nameof(GetRandomFriendSuggestions)} with error! " +
                            $"Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }

        #endregion

        /// <summary>
        /// A generic form of the steps the inline methods spell out. It sends i_requestDataStr
        /// under i_eventKey, parses result.data.responseData into T, fills Status and Type, and
        /// calls i_successCallback. On errors it builds the same exception but does not log it. The
        /// cast to BaseMDGBSResponse means T has to derive from that type for Status and Type to be
        /// set.
        /// </summary>
        private void call<T>(string i_eventKey, string i_requestDataStr, Action<T> i_successCallback, Action<GameBackendServiceException> i_errorCallback)
        {
            // Builds a new LogEventRequest on every call, so concurrent calls through this helper
            // share nothing except the logger.
            new LogEventRequest()
                .SetEventKey(i_eventKey)
                .SetEventAttribute("requestData", i_requestDataStr)
                .Send(response =>
                {
                    /////////////////////////////////////////
                    // Note: GetGSData("key").JSON returns the JSON string and removes any enclosing "" marks that there might be at the beginning or end of the string.
                    //       If you want to keep the enclosing "" then you should use GetGSData("key").JSON.Clone() as string instead.
                    /////////////////////////////////////////

                    if (!response.HasErrors)
                    {
                        // Tagged with the event key rather than a method name, so these lines read
                        // mdSocialRespondGiftRequestBulk instead of RespondGiftRequestBulk.
                        logger.Info($"Finished calling {i_eventKey}: \n\t- " +
                                        $"Response: {response.ScriptData.GetGSData("result").JSON}");

                        // T is chosen by the caller. Json.NET returns null when responseData is
                        // the JSON literal null, and that is the case the check below handles.
                        var responseObj = JsonConvert.DeserializeObject<T>(
                            response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON);

                        // When responseObj is null, Status and Type are skipped, and
                        // i_successCallback still runs with null. Success handlers reached through
                        // call<T> therefore have to accept a null response. Example: a
                        // responseData of null gives a null responseObj, which leads to the call
                        // i_successCallback(null).
                        if (responseObj != null)
                        {
                            (responseObj as BaseMDGBSResponse).Status = response.ScriptData.GetGSData("result").GetString("status");
                            (responseObj as BaseMDGBSResponse).Type = response.ScriptData.GetGSData("result").GetString("type");
                        }

                        // Runs for every reply without errors, whether responseObj was parsed or
                        // is null.
                        i_successCallback(responseObj);
                    }
                    else
                    {
                        // Carries the same message and raw Errors JSON as the inline methods,
                        // except that the message names the event key. Nothing is logged before
                        // the callback, so these failures are visible only to the handler.
                        i_errorCallback(new GameBackendServiceException(
                            $"Finished calling {i_eventKey} with error! Error details: {response.Errors.JSON}", response.Errors.JSON));
                    }
                });
        }
    }
}
