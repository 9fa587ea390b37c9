/*
 * Fetches a live event for one experiment from the EOS assignment service in two chained requests.
 * The first request assigns the experiment and reads an event key and variant from the returned
 * variables. The second request asks for an assignment under that event key and returns its data
 * string as the event JSON. RequestEvent fetches the ZID and then starts the chain, skipping the
 * first request when an event id is already stored. The event id and both variant keys persist in
 * PlayerPrefs under keys built from experimentId, while eventData lives only in memory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Services.ID;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGEventApi
    {
        /// <summary>
        /// Result of parsing the second request: an empty errorCode means json and variant hold the
        /// event payload; otherwise only errorCode is set.
        /// </summary>
        private struct EventDataResponse
        {
            public string errorCode;

            public string variant;

            public string json;
        }
        /// <summary>
        /// Result of parsing the first request; on success key holds the event key, which the
        /// second request then uses as its experiment name.
        /// </summary>
        private struct EventKeyResponse
        {
            public string errorCode;

            public string variant;

            public string key;
        }

        public readonly string experimentId; // the experiment id
        
        private IZIDService _zid;
        private WellezoEOSAdapter _eos;

        /// <summary>
        /// Non-empty while the matching request is in flight and cleared when its response or
        /// failure arrives; RequestEvent will not start while either is set.
        /// </summary>
        private string eventRequestId;
        private string dataRequestId;

        /// <summary>
        /// Marks an expected absence of an event (platform not found, holdout or control variant),
        /// which clears the cache but is not logged.
        /// </summary>
        private const string ERROR_CODE_NO_EVENT = "NO_EVENT";

        public GGEventApi(WellezoEOSAdapter eos, IZIDService zid, string experimentId)
        {
            this.experimentId = experimentId; 
            _eos = eos;
            _zid = zid;
        }

        /// <summary>
        /// Persisted per experiment, so a later RequestEvent can go straight to the second request
        /// without reassigning the experiment.
        /// </summary>
        public string eventId
        {
            get
            {
                return PlayerPrefs.GetString($"eos_{experimentId}_event_id", null);
            }
            private set
            {
                PlayerPrefs.SetString($"eos_{experimentId}_event_id", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Held only in memory, so after a restart it is null until a second request succeeds
        /// again, even while eventId is still stored.
        /// </summary>
        public string eventData { get; private set; }

        public string eventVariantKey
        {
            get
            {
                return PlayerPrefs.GetString($"eos_{experimentId}_event_variant", null);
            }
            private set
            {
                PlayerPrefs.SetString($"eos_{experimentId}_event_variant", value);
                PlayerPrefs.Save();
            }
        }

        public string dataVariantKey
        {
            get
            {
                return PlayerPrefs.GetString($"eos_{experimentId}_data_variant", null);
            }
            private set
            {
                PlayerPrefs.SetString($"eos_{experimentId}_data_variant", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Called whenever either parse step reports an error, so a failed data request also
        /// forgets the stored event id and forces a fresh first request next time.
        /// </summary>
        public void ClearCache()
        {
            eventVariantKey = null;
            dataVariantKey = null;
            eventData = null;
            eventId = null;
        }
        
        public void RequestEvent(Dictionary<string, object> attributes, Action<string> callback)
        {
            // A call made while a request is in flight returns without ever invoking its callback.
            if (!string.IsNullOrEmpty(eventRequestId) || !string.IsNullOrEmpty(dataRequestId)) return;
            _zid.GetZID( (zid) =>
            {
                // With no stored event id the chain starts at the key request; otherwise it reuses
                // the stored id and event variant.
                if(string.IsNullOrEmpty(eventId))
                {
                    RequestEventKey(zid, attributes, callback);
                }
                else
                {
                    RequestEventData(zid, eventId, eventVariantKey, attributes, callback);
                }
            }, ()=>
            {
                LogException("zid retrieval failed");
                callback?.Invoke(null);
            });
        }

        public string GetEnvironment()
        {
            return _eos.GetCurrentEnvironment();
        }

        private void RequestEventKey(string zid, Dictionary<string, object> attributes, Action<string> callback)
        {
            // Because GenerateRequestId returns its key unchanged, this request id is simply
            // experimentId.
            eventRequestId = GenerateRequestId(experimentId);
            
            var attrs = attributes ?? new Dictionary<string, object>();
            var request = new EOSGetAssignmetsRequest
            {
                Attributes = attrs,
                Assignments = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object>
                    {
                        { "experiment", experimentId }
                    }
                }
            };
            
            _eos.GetAssignments(eventRequestId, zid, request, (id, response, rawResponse) =>
            {
                // A success for another id is logged and dropped without calling the callback, and
                // eventRequestId is left as it was.
                if (eventRequestId != id)
                {
                    LogException("got incorrect request id back");
                    return;
                }
                eventRequestId = null;
                
                var keyResponse = ParseEventKey(response);
                if (string.IsNullOrEmpty(keyResponse.errorCode))
                {
                    eventId = keyResponse.key;
                    eventVariantKey = keyResponse.variant;
                    RequestEventData(zid, eventId, eventVariantKey, attrs, callback);
                }
                else
                {
                    ClearCache();
                    if (keyResponse.errorCode != ERROR_CODE_NO_EVENT)
                    {
                        LogException($"{keyResponse.errorCode}");
                    }
                    callback?.Invoke(null);
                }
            }, (id, response, rawResponse) =>
            {
                // A failure for another id is ignored without logging, unlike the success path.
                if (eventRequestId != id) return;
                LogException($"{response.ErrorCode} - {response.ErrorMessage}");
                eventRequestId = null;
                callback?.Invoke(null);
            });
        }
        private EventKeyResponse ParseEventKey(EOSGetAssignmentsResponse response)
        {
            // SingleOrDefault takes the one entry for this experiment: no match gives
            // INVALID_RESPONSE, and more than one match throws InvalidOperationException.
            var platform = response?.Data?.SingleOrDefault(r => r.Experiment == experimentId);
            if (platform == null)
            {
                return new EventKeyResponse { errorCode = "INVALID_RESPONSE" };
            }
            if (platform.Error != null)
            {
                if (platform.Error.Code == "PLATFORM_NOT_FOUND")
                {
                    return new EventKeyResponse { errorCode = ERROR_CODE_NO_EVENT };
                }
                return new EventKeyResponse { errorCode = platform.Error.Code };
            }
            // An assigned holdout or control variant means no event for this player, handled the
            // same as a missing platform.
            if (
                platform.Variant == "holdout"
                || platform.Variant == "control")
            {
                return new EventKeyResponse { errorCode = ERROR_CODE_NO_EVENT };
            }
            // The Variables.Data string is the event key; it becomes eventId and the experiment
            // name of the second request.
            var data = platform.Variables?.Data;
            if (string.IsNullOrEmpty(data))
            {
                return new EventKeyResponse { errorCode = "MISSING_DATA" };
            }
            return new EventKeyResponse
            {
                variant = platform.Variant,
                key = data
            };
        }
        
        private void RequestEventData(string zid, 
            string event_key, string event_variant, 
            Dictionary<string, object> attributes, 
            Action<string> callback)
        {
            // The event key doubles as request id, so this id differs from the first request's id
            // whenever the key differs from experimentId.
            dataRequestId = GenerateRequestId(event_key);
            
            var attrs = attributes ?? new Dictionary<string, object>();
            // This writes into the dictionary passed in, which is the caller's own when it was
            // non-null, so the added entries remain there afterwards.
            attrs["request.custom.eventkey"] = event_key;
            // The variant is added only if it is non-empty, differs from the key and isn't already
            // supplied; e.g. variant "b" with key "k" adds request.custom.abtest.variant = "b".
            if (
                !string.IsNullOrEmpty(event_variant)
                && event_variant != event_key
                && !attrs.ContainsKey("request.custom.abtest.variant"))
            {
                attrs["request.custom.abtest.variant"] = event_variant;
            }
            
            // The experiment named here is the stored eventId, which equals event_key on both
            // paths that call this method.
            var request = new EOSGetAssignmetsRequest
            {
                Attributes = attrs,
                Assignments = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object>
                    {
                        { "experiment", eventId }
                    }
                }
            };
            _eos.GetAssignments(dataRequestId, zid, request, (responseId, response, rawResponse) =>
            {
                if (dataRequestId != responseId)
                {
                    LogException("got incorrect request id back");
                    return;
                }
                dataRequestId = null;

                var dataResponse = ParseEventDataResponse(response);
                // On success only eventData and dataVariantKey change; eventId and eventVariantKey
                // keep their stored values.
                if (string.IsNullOrEmpty(dataResponse.errorCode))
                {
                    eventData = dataResponse.json;
                    dataVariantKey = dataResponse.variant;
                }
                else
                {
                    ClearCache();
                    if (dataResponse.errorCode != ERROR_CODE_NO_EVENT)
                    {
                        LogException($"{dataResponse.errorCode}");
                    }
                }
                // Runs on both branches; after an error ClearCache has nulled eventData, so the
                // callback receives null.
                callback?.Invoke(eventData);
            }, (responseId, response, rawResponse) =>
            {
                if (dataRequestId != responseId) return;
                LogException($"{response.ErrorCode} - {response.ErrorMessage}");
                dataRequestId = null;
                callback?.Invoke(null);
            });
        }

        private EventDataResponse ParseEventDataResponse(EOSGetAssignmentsResponse response)
        {
            // Matches on eventId, so the response must name the event key as its experiment; the
            // remaining checks mirror ParseEventKey.
            var platform = response?.Data?.SingleOrDefault(r => r.Experiment == eventId);
            if (platform == null)
            {
                return new EventDataResponse { errorCode = "INVALID_RESPONSE" };
            }
            if (platform.Error != null)
            {
                if (platform.Error.Code == "PLATFORM_NOT_FOUND")
                {
                    return new EventDataResponse { errorCode = ERROR_CODE_NO_EVENT };
                }
                return new EventDataResponse { errorCode = platform.Error.Code };
            }

            if (
                platform.Variant == "holdout"
                || platform.Variant == "control")
            {
                return new EventDataResponse { errorCode = ERROR_CODE_NO_EVENT };
            }
            var data = platform.Variables?.Data;
            if (string.IsNullOrEmpty(data))
            {
                return new EventDataResponse { errorCode = "MISSING_DATA" };
            }
            return new EventDataResponse
            {
                variant = platform.Variant,
                json = data
            };
        }

        /// <summary>
        /// Returns the key unchanged, so request ids are the experiment id and the event key
        /// themselves.
        /// </summary>
        private string GenerateRequestId(string key)
        {
            return $"{key}";
        }
        
        /// <summary>
        /// Calls to this method are removed at compile time unless the ADHOC symbol is defined.
        /// </summary>
        [Conditional("ADHOC")]
        private void Log(string msg)
        {
            UnityEngine.Debug.Log($"[Event] {msg}");
        }
        /// <summary>
        /// Reports the code under the name EosEventException, passing it both as the message and as
        /// the eos_error property.
        /// </summary>
        private void LogException(string code)
        {
            Globals.RecordException("EosEventException", code, new Dictionary<string, string>
            {
                {"eos_error", code},
            });
        }
    }
}
