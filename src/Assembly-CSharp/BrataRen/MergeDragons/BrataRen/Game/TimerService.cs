using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Facebook.Unity;
using Fabric.Crashlytics;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Keeps named timers keyed by ID, stores them in the local DB under one key, ticks listeners
    /// once per second on unscaled time, and tracks the offset between the device clock and a
    /// remote clock.
    /// </summary>
    public class TimerService : AbstractService, ITimerService
    {
        /// <summary>
        ///     Manages all the timers.
        /// </summary>
        private Dictionary<string, TimerData> _timerMap;

        /// <summary>
        /// A timer ID may appear here more than once; each entry gets its own callback per tick,
        /// and RemoveListener drops every entry for that ID.
        /// </summary>
        private List<TimerListener> _timerListenerList;

        /// <summary>
        ///     Function being run to check for status changes in the timers and performs update functions on active ones.
        /// </summary>
        private Coroutine _timerCoroutine;

        /// <summary>
        /// Retry task coroutine.
        /// </summary>
        private Coroutine _retryTask;

        /// <summary>
        /// Is sending request to get remote time.
        /// </summary>
        private bool _isMakingRequest;

        /// <summary>
        ///     List of retry times. This is a lazy approach. It can be converted to a configurable eventually.
        /// </summary>
        private int[] _retryTimes = new[] { 1, 1, 2, 3, 5, 10, 15, 30 };

        /// <summary>
        /// RetryTimes index;
        /// </summary>
        private int _retryCount;

        /// <summary>
        /// Global Timer director has sync issue or not.
        /// If true, get the current server time from the server, and update RemoteLastUpdatedTime and RemoteLastUpdatedLocalTime.
        /// </summary>
        private bool _remoteTimerDityFlag = true;

        /// <summary>
        /// Http client for requesting remote time.
        /// </summary>
        private HttpClient _http;

        public TimerService() : base(null) { }

        /// <summary>
        /// Same value as IsRemoteTimeDirty().
        /// </summary>
        public bool isDirty => _remoteTimerDityFlag;

        /// <summary>
        /// Last updated response time from the remote.
        /// </summary>
        public double RemoteLastUpdatedTime { get; private set; }

        /// <summary>
        /// Local time when the response time from remote is received.
        /// </summary>
        public DateTime RemoteLastUpdatedLocalTime { get; private set; }

        /// <summary>
        ///     Gap between remote server and local device clock, in seconds
        /// </summary>
        public double RemoteLocalTimeDelta { get; private set; }

        /// <summary>
        /// Is Retrying get remote time request.
        /// </summary>
        private bool _isRetrying => _retryTask != null;

        public void Awake()
        {
            des = GGLogger.GetLogWriter(this.GetType(), false);

            _timerMap = new Dictionary<string, TimerData>();
            _timerListenerList = new List<TimerListener>();

            // A request that exceeds this three-second timeout surfaces as TaskCanceledException,
            // which RequestTime sends down the error and retry path.
            _http = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(3f)
            };
        }

        public void Destroy()
        {
            // kill the timer coroutine if it's running.
            if (_timerCoroutine != null)
            {
                SceneAttachment.KillCoroutine(_timerCoroutine);
                // Clearing the field matters because StartTimeTracking returns early while it is
                // non-null, so a stale reference would block any new tick loop.
                _timerCoroutine = null;
            }
        }

        public void Start()
        {
            // Read all timer states saved to persistence storage.
            readFromDisk();
        }

        /// <summary>
        /// Update global timer's remote time.
        /// </summary>
        public void UpdateRemoteTime()
        {
            // An explicit refresh cancels a pending retry and resets the backoff, so a later
            // failure starts again from the shortest delay.
            if (_isRetrying)
            {
                SceneAttachment.KillCoroutine(_retryTask);
                _retryTask = null;
                _retryCount = 0;
            }
            // The returned task is not awaited; the outcome arrives through the success or error
            // handler. If a request is already in flight, this call does nothing.
            RequestTime();
        }

        /// <summary>
        /// Update global timer's remote time success, and update to the response time delta. 
        /// </summary>
        /// <param name="i_callbackPayload"></param>
        /// <param name="i_serverUTCAsS"></param>
        /// <param name="i_serverUTCAsMS"></param>
        private void onGetCurrentServerUTCSuccess(string i_callbackPayload, double? i_serverUTCAsS, double? i_serverUTCAsMS)
        {
            // Success resets the backoff, so the next failure waits from the first entry of
            // _retryTimes again.
            _retryCount = 0;
            des.Info($"--------------------->>> UpdateRemoteTime.Success (i_callbackPayload:{i_callbackPayload} - serverUTCAsS:{i_serverUTCAsS} - serverUTCAsMS: {i_serverUTCAsMS})");
            // A null server time leaves the previous values and the dirty flag unchanged.
            if (i_serverUTCAsS != null)
            {
                RemoteLastUpdatedTime = (double) i_serverUTCAsS;
                // Captured right before the delta is computed, so both describe the same moment.
                RemoteLastUpdatedLocalTime = DateTime.UtcNow;
                DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan unixtime = RemoteLastUpdatedLocalTime.ToUniversalTime() - epochTime;
                // Example: server says 1000 s and local Unix time is 996.7 s; the floor gives 996,
                // so the delta is +4 and UtcNow() adds 4 seconds to the device clock.
                RemoteLocalTimeDelta = RemoteLastUpdatedTime - Math.Floor(unixtime.TotalSeconds); // in case of 166.345423523, we need the truncated version
                des.Info($"--------------------->>> UpdateRemoteTime.Success (RemoteLastUpdatedTime:{RemoteLastUpdatedTime} -- RemoteLocalTimeDelta:{RemoteLocalTimeDelta} -- Calculated.UtcNow:{unixtime.TotalSeconds} -- DateTime.UtcNow{DateTime.UtcNow.TotalSeconds()})");
                // Only a success clears the flag; the error path and MarkRemoteTimeDirty set it
                // back to true.
                _remoteTimerDityFlag = false;
            }
        }

        /// <summary>
        /// Mirrors the JSON body; only responseTimestamp is read, as whole seconds.
        /// </summary>
        private struct TimeResponse
        {
            public string status;
            public int responseTimestamp;
        }

        /// <summary>
        /// Awaits the response from http call.
        /// </summary>
        private async Task RequestTime()
        {
            // Prevents overlapping requests. Every exit path below must reset _isMakingRequest, or
            // no later request or retry can run.
            if (_isMakingRequest) return;
            // This can set _remoteTimerDityFlag to false
            try
            {
                // Set before the first await so a second call made while this one is pending sees
                // it.
                _isMakingRequest = true;
                HttpResponseMessage res =
                    await _http.GetAsync(global::BrataRen.Framework.Http.GGEnvironment.ResolveUrl("https://clock-sync.example"));
                // Any status other than 200 is handled like a network failure: the clock is marked
                // dirty and a retry is scheduled.
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    _isMakingRequest = false;
                    onGetCurrentServerUTCError(new GameBackendServiceException("not 200"));
                    return;
                }

                string json = await res.Content.ReadAsStringAsync();
                TimeResponse time = JsonConvert.DeserializeObject<TimeResponse>(json);
                // The same whole-second value fills both the seconds and milliseconds parameters;
                // only the seconds one is used.
                onGetCurrentServerUTCSuccess("tSync", time.responseTimestamp, time.responseTimestamp);
                _isMakingRequest = false;
            }
            catch (TaskCanceledException e)
            {
                // Cancellation here includes the three-second client timeout.
                Crashlytics.Log("Request remote time task is cancelled");
                _isMakingRequest = false;
                onGetCurrentServerUTCError(new GameBackendServiceException(e.ToString()));   
            }
            catch (SocketException e)
            {
                // Timeouts and dropped connections are logged only as breadcrumbs, and other
                // socket errors as exceptions; both still lead to a retry.
                switch (e.SocketErrorCode)
                {
                    // those are known timeout issues, log them in crashlytics for awareness 
                    case SocketError.TimedOut:
                    case SocketError.ConnectionAborted:
                    case SocketError.ConnectionReset:
                    case SocketError.NoData:
                        Crashlytics.Log($"Got {e.SocketErrorCode} in request remote time function");
                        break;
                    default:
                        Debug.LogException(e);
                        break;
                } 
                // Reset before the error handler so the retry it schedules is not skipped by
                // Retry's in-flight check.
                _isMakingRequest = false;
                onGetCurrentServerUTCError(new GameBackendServiceException(e.ToString()));
            }
            catch (WebException e)
            {
                switch (e.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        Crashlytics.Log("Got name resolution failure in request remote time function");
                        // time sync failure, log it in crashlytics for awareness 
                        break;
                    default:
                        Debug.LogException(e);
                        break;
                }

                _isMakingRequest = false;
                onGetCurrentServerUTCError(new GameBackendServiceException(e.ToString()));
            }
            catch (Exception e)
            {
                // Any other failure also ends in the retry path, so every failure kind leads to
                // another attempt.
                Debug.LogException(e);
                _isMakingRequest = false;
                onGetCurrentServerUTCError(new GameBackendServiceException(e.ToString()));
            }
        }

        /// <summary>
        /// Marks the remote time dirty after a failed request and schedules a retry.
        /// </summary>
        /// <param name="i_ex"></param>
        private void onGetCurrentServerUTCError(GameBackendServiceException i_ex)
        {
            des.Info($"--------------------->>> UpdateRemoteTime.Error {i_ex}");
            // _retryTask being non-null is what UpdateRemoteTime uses to detect a pending retry.
            _remoteTimerDityFlag = true;
            _retryTask = SceneAttachment.AttachCoroutine(Retry());
        }

        /// <summary>
        /// Retry erquest remote time after fail.
        /// </summary>
        IEnumerator Retry()
        {
            // Counts unscaled time, so the delay holds while the game's time scale is changed or
            // zero.
            float time = 0;
            // The delay is read before the index grows: the first failure waits 1 s, then 1, 2, 3,
            // 5, 10, 15, 30.
            int delay = _retryTimes[_retryCount];
            while (time < delay)
            {
                time += Time.unscaledDeltaTime;
                yield return null;
            }

            // If a request is already in flight, this retry ends without requesting, and that
            // request's own outcome decides what happens next.
            if (!_isMakingRequest)
            {
                // The clamp pins the index at the last entry, so after eight failures every
                // further attempt waits 30 s.
                _retryCount = Mathf.Clamp(_retryCount + 1, 0, _retryTimes.Length - 1);
                try
                {
                    RequestTime();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _retryTask = SceneAttachment.AttachCoroutine(Retry());
                }
            }
        }

        /// <summary>
        /// Check GlobalTimer is dirty or not
        /// </summary>
        /// <returns>_remoteTimerDityFlag</returns>
        public bool IsRemoteTimeDirty()
        {
            return _remoteTimerDityFlag;
        }

        /// <summary>
        /// Mark the remote time dirty, so it will reload the remote time next time.
        /// </summary>
        public void MarkRemoteTimeDirty()
        {
            _remoteTimerDityFlag = true;
        }

        /// <summary>
        /// No need to reload remote time.
        /// </summary>
        public void MarkRemoteTimeClear()
        {
            _remoteTimerDityFlag = false;
        }

        /// <summary>
        /// Ignores null, empty and already-present IDs, so an existing timer is never replaced.
        /// With i_start, StartTimer does the persisting; otherwise it happens here.
        /// </summary>
        public void AddTimer(TimerData i_timerData, bool i_start = false)
        {
            if (i_timerData == null) return;

            if (!string.IsNullOrEmpty(i_timerData.ID) && !_timerMap.ContainsKey(i_timerData.ID))
            {
                _timerMap[i_timerData.ID] = i_timerData;
                if (i_start)
                {
                    StartTimer(i_timerData.ID);
                }
                else
                {
                    persistToDisk();
                }
            }
        }

        /// <summary>
        /// Gets the timer data for a specific timer id.
        /// </summary>
        /// <param name="i_timerID">the id of the timer</param>
        /// <returns></returns>
        public TimerData GetTimer(string i_timerID)
        {
            // i_timerID must not be null, since a Dictionary lookup throws on a null key. Unknown
            // IDs return null, and a found timer is refreshed against the clock before it is
            // returned.
            if (_timerMap.ContainsKey(i_timerID))
            {
                TimerData td = _timerMap[i_timerID];

                updateRemaining(td);

                return td;
            }

            return null;
        }

        /// <summary>
        /// Remove a timer from the timer manager.
        /// </summary>
        /// <param name="i_timerID"></param>
        public void RemoveTimer(string i_timerID)
        {
            // Only the timer is removed; its listeners stay until StopTimer or the tick loop drops
            // them.
            if (_timerMap.ContainsKey(i_timerID))
            {
                Debug.Log("Timer removed: " + i_timerID);
                _timerMap.Remove(i_timerID);
                persistToDisk();
            }
        }

        /// <summary>
        /// Read all timer data from persistence storage.
        /// </summary>
        private void readFromDisk()
        {
            // Lets this run even if Awake has not created the map.
            if (_timerMap == null)
            {
                _timerMap = new Dictionary<string, TimerData>();
            }

            if (LorraVex.GetDB().HasKey("md__timermanager"))
            {
                string jsonTimers = LorraVex.GetDB().GetString("md__timermanager", string.Empty);
                if (!string.IsNullOrEmpty(jsonTimers))
                {
                    des.Info($"Persisted timer management data restored from disk.");

                    var temp = GGJson.Deserialize<List<TimerData>>(jsonTimers);
                    for (int i = 0; i < temp.Count; i++)
                    {
                        // Timers already in memory win over saved ones with the same ID, and the
                        // first duplicate in the saved list wins.
                        if (!(_timerMap.ContainsKey(temp[i].ID)))
                        {
                            _timerMap[temp[i].ID] = temp[i];
                        }
                    }
                    temp.Clear();
                    temp = null;
                }
            }
        }

        /// <summary>
        ///     Persists all timers to disk.
        /// </summary>
        private void persistToDisk()
        {
            if (_timerMap != null)
            {
                // An empty map is stored as an empty string, which readFromDisk treats as nothing
                // to restore.
                if (_timerMap.Count > 0)
                {
                    List<TimerData> temp = new List<TimerData>();
                    foreach (KeyValuePair<string, TimerData> td in _timerMap)
                    {
                        temp.Add(td.Value);
                    }

                    string jsonTimers = GGJson.Serialize(temp);
                    LorraVex.GetDB().SetString("md__timermanager", jsonTimers, true);
                }
                else
                {
                    LorraVex.GetDB().SetString("md__timermanager", string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Gets all the timer ids stored currently in the timer manager.
        /// </summary>
        /// <returns></returns>
        public List<string> GetTimerIDList()
        {
            // Returns null rather than an empty list when there are no timers.
            List<string> lst = null;
            if (_timerMap != null && _timerMap.Count > 0)
            {
                lst = new List<string>();
                foreach (KeyValuePair<string, TimerData> td in _timerMap)
                {
                    lst.Add(td.Key);
                }
            }
            return lst;
        }

        /// <summary>
        /// Adds a listener to the timer service.
        /// </summary>
        /// <param name="i_timerID"></param>
        /// <param name="i_listenerFunction"></param>
        public bool AddListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_listenerFunction)
        {
            // Listeners attach only to existing STARTED timers; otherwise this returns false and
            // no tick loop starts.
            if (string.IsNullOrEmpty(i_timerID)) return false;
            if (i_listenerFunction == null) return false;

            if (!_timerMap.ContainsKey(i_timerID)) return false;

            TimerData td = _timerMap[i_timerID];
            if (td.Status != EnumTimerStatus.STARTED) return false;

            _timerListenerList.Add(new TimerListener(i_timerID, i_listenerFunction));

            // since timer listener can be added from anywhere (not added during GGTimer creation)
            // remaining tiem should still be computed
            td.RemainingTime = (td.ActivationTime - DateTime.UtcNow).TotalSeconds + td.Duration;
            StartTimeTracking();
            return true;
        }

        /// <summary>
        /// Removes all listeners from the time service.
        /// </summary>
        public void RemoveAllListeners()
        {
            for (int i = _timerListenerList.Count - 1; i >= 0; i--)
            {
                _timerListenerList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes all listeners reated to a timer ID.
        /// </summary>
        /// <param name="i_timerID"></param>
        public void RemoveListener(string i_timerID)
        {
            // Walks backwards so RemoveAt does not skip the element that slides into the freed
            // index.
            for (int i = _timerListenerList.Count - 1; i >= 0; i--)
            {
                if (_timerListenerList[i].TimerID.Equals(i_timerID))
                {
                    _timerListenerList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Checks if the timer ID has a listener.
        /// </summary>
        /// <param name="i_timerID"></param>
        /// <returns></returns>
        public bool HasListener(string i_timerID)
        {
            for (int i = _timerListenerList.Count - 1; i >= 0; i--)
            {
                if (_timerListenerList[i].TimerID.Equals(i_timerID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the timer tracking Coroutine.
        /// </summary>
        private void StartTimeTracking()
        {
            const int everySecond = 1;
            // Only one tick loop runs at a time; later listeners join the running one.
            if (_timerCoroutine != null) return;

            // The callback runs after the loop has decremented the timers, so listeners see
            // post-tick values. Once no listeners remain, the loop kills itself and clears the
            // field so the next AddListener can start a new one.
            _timerCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(() =>
            {
                if (_timerListenerList.Count > 0)
                {
                    TimerData td = null;
                    for (int i = 0; i < _timerListenerList.Count; i++)
                    {
                        // Relies on the tick pass having just dropped listeners whose timer is
                        // gone from the map.
                        td = _timerMap[_timerListenerList[i].TimerID];
                        _timerListenerList[i]
                            .Callback.Invoke(td.ID, td.Duration,
                                td.RemainingTime, td.Status);
                    }
                }
                else
                {
                    SceneAttachment.KillCoroutine(_timerCoroutine);
                    _timerCoroutine = null;
                }
            }, everySecond));
        }

        /// <summary>
        /// The looping function to update all listening components.
        /// </summary>
        /// <param name="update"></param>
        /// <param name="everySecond"></param>
        /// <returns></returns>
        IEnumerator UnscaledUpdateLoop(Action update, int everySecond)
        {
            float time = 0;
            while (true)
            {
                // A tick fires once more than one second has built up. Subtracting rather than
                // zeroing keeps the overshoot: 1.25 becomes 0.25.
                if (time > everySecond)
                {
                    TimerData td = null;
                    for (int i = 0; i < _timerListenerList.Count; i++)
                    {
                        if (_timerMap.ContainsKey(_timerListenerList[i].TimerID))
                        {
                            td = _timerMap[_timerListenerList[i].TimerID];

                            // Each tick removes one whole second. Example: 2.4 becomes 1.4, then
                            // 0.4, and on the third tick the timer expires, is persisted, gets a
                            // final callback with 0 and EXPIRED, then loses its listeners.
                            if (td.RemainingTime >= 1.0)
                            {
                                td.RemainingTime -= 1.0;
                            }
                            else if (td.RemainingTime < 1.0)
                            {
                                td.RemainingTime = 0.0;
                                td.Status = EnumTimerStatus.EXPIRED;
                                persistToDisk();
                                _timerListenerList[i]
                                    .Callback.Invoke(td.ID, td.Duration,
                                        td.RemainingTime, td.Status);
                                RemoveListener(td.ID);
                            }
                        }
                        else
                        {
                            RemoveListener(_timerListenerList[i].TimerID);
                        }
                    }

                    time -= everySecond;
                    update();
                }
                // Unscaled time keeps timers running while the time scale is zero.
                time += Time.unscaledDeltaTime;

                yield return null;
            }
        }

        /// <summary>
        /// Start the timer for a specific timer ID.
        /// </summary>
        /// <param name="i_timerID"></param>
        public void StartTimer(string i_timerID)
        {
            if (string.IsNullOrEmpty(i_timerID) == false)
            {
                if (_timerMap.ContainsKey(i_timerID))
                {
                    if (_timerMap[i_timerID].Status != EnumTimerStatus.EXPIRED ||
                        _timerMap[i_timerID].Status != EnumTimerStatus.STARTED) //ActivationTime can only be set once when timer is not in progress
                    {
                        // ActivationTime is set to now, so the full Duration counts from this
                        // call.
                        _timerMap[i_timerID].ActivationTime = DateTime.UtcNow;
                        _timerMap[i_timerID].Status = EnumTimerStatus.STARTED;
                        persistToDisk();
                    }
                }
            }
        }

        /// <summary>
        /// Remove a timer from the timer manager.
        /// </summary>
        /// <param name="i_timerID"></param>
        public void StopTimer(string i_timerID)
        {
            // Listeners are removed before the timer, so no further callback fires for it.
            if (!string.IsNullOrEmpty(i_timerID) && _timerMap.ContainsKey(i_timerID))
            {
                RemoveListener(i_timerID);

                RemoveTimer(i_timerID);
            }
        }

        /// <summary>
        /// Timers with RemoteSyncFlag set are left untouched. Example: activated at 10:00:00 with
        /// Duration 90, at 10:00:30.4 this gives 59, because the long cast truncates. Duration is
        /// cast to whole seconds.
        /// </summary>
        private void updateRemaining(TimerData i_timerData)
        {
            if (!i_timerData.RemoteSyncFlag)
            {
                i_timerData.RemainingTime = (long) (i_timerData.ActivationTime.Add(new TimeSpan(0, 0, (int) i_timerData.Duration)) - DateTime.UtcNow).TotalSeconds;
                if (i_timerData.RemainingTime <= 0)
                {
                    i_timerData.RemainingTime = 0;
                    i_timerData.Status = EnumTimerStatus.EXPIRED;
                }
            }
        }

        /// <summary>
        /// The device clock corrected by the last measured delta; before any success the delta is
        /// 0, so this equals DateTime.UtcNow.
        /// </summary>
        public DateTime UtcNow()
        {
            return DateTime.UtcNow.AddSeconds(RemoteLocalTimeDelta);
        }
    }
}
