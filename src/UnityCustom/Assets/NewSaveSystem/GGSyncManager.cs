/*
 * Keeps a local, changeable snapshot of the game state and copies its changes to a server through
 * commands that a subclass sends. ApplyActionToGameState updates the local snapshot and, unless
 * the action is offline, queues it in _pendingSnapshots; synchronous actions are flushed at once,
 * and asynchronous ones wait for the long-running UpdateTask coroutine or an explicit Flush.
 * DoNextUpdate takes queued actions and packs runs of same-type changes into server commands,
 * wrapping several into one sequence command. It sends them through ExecuteSyncCommand and watches
 * for timeouts, reconnecting and retrying the same command. Any error sets a shared status that
 * stops UpdateTask and raises the error events; CreateInstance must run first, since it sets the
 * static instance and the MonoBehaviour that runs every coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


namespace BrataRen.MergeDragons
{
    public abstract class GGSyncManager
    {
        public static bool IsEnabled { get; private set; } = false;
        /// <summary>
        /// Both accessors are gated by the progress-loss config flag: while it is false the getter
        /// returns false and the setter stores false, so a value assigned while the flag is off is
        /// not kept.
        /// </summary>
        public static bool EnableFileProtection
        { 
            get
            {
                if (MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED == false)
                {
                    return false;
                }
                return _enableFileProtection;
            }
            set
            {
                if (MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED == false)
                {
                    _enableFileProtection = false;
                }
                else
                {
                    _enableFileProtection = value;
                }
            }
        }
        private static bool _enableFileProtection = true;
        /// <summary>
        /// Ids compared by IsFileProtected and also given type-specific emptiness checks in
        /// SyncObjectHasData.
        /// </summary>
        protected static readonly List<string> ProtectedFiles = new List<string>() { "Level_Home", "_ownedMonsters" };

        /// <summary>
        /// True only when protection is on and fileId exactly matches one of the ProtectedFiles
        /// entries (ordinal, case-sensitive List.Contains).
        /// </summary>
        public static bool IsFileProtected(string fileId)
        {
            return EnableFileProtection && ProtectedFiles.Contains(fileId);
        }

        /// <summary>
        /// Timing limits in seconds, compared against Time.time. A pending asynchronous request
        /// raises a warning after 8 s and times out after 11 s. After a timeout the manager waits 3
        /// s for a reconnect, and connection-error events are raised again at most every 5 s.
        /// </summary>
        private const float BATCH_UPDATE_INTERVAL = 1f;
        private const float CONNECTION_TIMEOUT_WARNING = 8f;
        private const float CONNECTION_TIMEOUT_ERROR = 11f;
        private const float CONNECTION_TIMEOUT_AUTO_RECONNECT = 3f;
        private const float CONNECTION_TIMEOUT_RETHROW = 5f;

        public delegate void ConnectionWarningEvent(bool show);
        public ConnectionWarningEvent OnConnectionWarningEvent;

        public delegate void ConnectionErrorEvent(string reason);
        public ConnectionErrorEvent OnConnectionErrorEvent;

        public delegate void ConnectionFailedEvent();
        public ConnectionFailedEvent OnConnectionFailedEvent;

        public delegate void SyncErrorEvent(string errorCode, string errorMessage);
        public SyncErrorEvent OnSyncErrorEvent;

        public delegate void ReconnectEvent();
        public ReconnectEvent OnReconnectEvent;

        /// <summary>
        /// Time.time of the latest disconnection or re-raised error; RethrowConnectionError
        /// measures its 5 s spacing from this value.
        /// </summary>
        private float _disconnectionTime = 0;

        /// <summary>
        /// Replaced by every CreateInstance call; null until the first one.
        /// </summary>
        private static GGSyncManager _instance = null;
        public static GGSyncManager Instance { get { return _instance; } }

        //------------------------
        // Public
        //------------------------
        public static void CreateInstance(GGSyncManager instance, MonoBehaviour coroutineBehaviour)
        {
            // The instance is published before Start, so Instance already returns it while DoStart
            // runs.
            _instance = instance;
            _instance.Start(coroutineBehaviour);
        }

        /// <summary>
        /// Clears only the local snapshot; queued actions and flush callbacks are left in place.
        /// </summary>
        public virtual void ClearAllData()
        {
            _gameState.Clear();
        }

        /// <summary>
        /// Setting _updateStatus to Error makes IsConnected return false and ends UpdateTask at its
        /// next loop check, so any internal error stops background syncing.
        /// </summary>
        protected void ThrowInternalError(string errorCode, string errorMessage)
        {
            _updateStatus = UpdateStatus.Error;
            _errorStatus.code = errorCode;
            _errorStatus.message = errorMessage;

            string savingEventMessage = string.Format("[GGSyncManager] Internal error, code={0}, reason={1}",errorCode,errorMessage);
            var errorData = new Dictionary<string, string>();
            errorData.Add("sync_error", errorCode);
            Globals.RecordException(errorCode, savingEventMessage, errorData);
            GGAnalyticsHelper.SendSaveEvent(errorCode);
            Debug.LogError(savingEventMessage);
        }

        //--- Connectivity
        public bool IsConnected()
        {
            // Both conditions are needed: the flag goes false on timeouts and shutdown, while the
            // status goes to Error on any failed request or internal error.
            return _isConnected && _updateStatus == UpdateStatus.Ok;
        }

        /// <summary>
        /// Also writes the flag to Crashlytics as "True" or "False" so crash reports show which
        /// save system was active.
        /// </summary>
        public static void SetEnabled(bool val)
        {
            IsEnabled = val;
            Fabric.Crashlytics.Crashlytics.SetKeyValue("new_save_system_enabled", IsEnabled.ToString());
        }

        public string ErrorCode { get { return _errorStatus.code; } }
        public string ErrorMessage { get { return _errorStatus.message; } }

        //------------------------
        // Protected
        //------------------------
        protected abstract void DoStart();

        /// <summary>
        /// Called through Reconnect when a request times out; DoNextUpdate then waits for
        /// _isConnected to become true again.
        /// </summary>
        protected abstract void DoReconnect();

        /// <summary>
        /// The callback fills the return code that DoNextUpdate checks. For a synchronous flush it
        /// must run before this method returns; otherwise the code is still WaitingForResponse and
        /// the flush counts as failed.
        /// </summary>
        protected abstract void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus,ErrorStatus> callback);

        public abstract void LoadGameState(Action<bool> callback);

        public abstract void QueryAllData();


        //------------------------
        // File operations
        //------------------------

        public string[] GetFilenames()
        {
            return _gameState.fileNames.ToArray();
        }

        public GGSyncObject GetGameState(string filename)
        {
            return _gameState.GetFile(filename);
        }

        /// <summary>
        /// If the stored object already is a T, that same object is returned; otherwise a new T is
        /// created and filled through Copy.
        /// </summary>
        public T GetGameState<T>(string filename) where T : GGSyncObject, new()
        {
            GGSyncObject gameState = GetGameState(filename);

            T typedState = (gameState as T);
            if (typedState == null)
            {
                typedState = new T();
                typedState.Copy(gameState);
            }

            return typedState;
        }

        /// <summary>
        /// Convenience overload with no flush callback, so a synchronous action here is flushed
        /// without notifying anyone.
        /// </summary>
        public bool ApplyActionToGameState(SyncType syncType, SyncAction syncAction)
        {
            return ApplyActionToGameState(new GGSyncAction(syncType, syncAction));
        }

        /// <summary>
        /// The action is applied locally before anything is queued, so a failed or emptying action
        /// is never sent to the server; both cases raise an internal error and return false.
        /// </summary>
        public bool ApplyActionToGameState(GGSyncAction action, Action<bool> flushRequest = null)
        {
            bool success = _gameState.ConsumeAction(action);
            if (!success)
            {
                ThrowInternalError("ACTION_FAILED", "Failed to consume a sync action: " + action.syncType);
                return false;
            }

            if (_gameState.IsEmpty())
            {
                ThrowInternalError("EMPTY_GAMESTATE", "Game state is empty after applying action: " + action.syncType);
                return false;
            }

            switch (action.syncType)
            {
                // Offline actions change only the local snapshot and never reach the server.
                case SyncType.Offline:
                    break;

                case SyncType.Synchronous:
                    // Queued before flushing so DoNextUpdate finds this action in
                    // _pendingSnapshots; the flush runs as its own coroutine alongside UpdateTask.
                    _pendingSnapshots.Enqueue(action);
                    Flush(SyncType.Synchronous, result => { if (flushRequest != null) flushRequest(result); });
                    break;

                case SyncType.Asynchronous:
                    // Left for UpdateTask to pick up on its next pass.
                    _pendingSnapshots.Enqueue(action);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Actions applied locally but not yet sent, in the order they were applied; DoNextUpdate
        /// dequeues them, and they are not re-queued if packing fails.
        /// </summary>
        private readonly Queue<GGSyncAction> _pendingSnapshots = new Queue<GGSyncAction>();

        /// <summary>
        /// An asynchronous request only queues the callback for UpdateTask, which answers it after
        /// its next send, or at once if nothing is pending. Any other type starts DoNextUpdate
        /// directly on the coroutine MonoBehaviour.
        /// </summary>
        public void Flush(SyncType syncType, Action<bool> callback)
        {
            if (syncType == SyncType.Asynchronous)
            {
                if (callback != null)
                {
                    _flushRequests.Enqueue(callback);
                }
                else
                {
                    Debug.LogError("[GGSyncManager] You must provide a non-null callback when requesting a server flush!");
                }
            }
            else
            {
                // A null callback here makes DoNextUpdate send only the first queued action
                // instead of draining the queue.
                _coroutineBehaviour.StartCoroutine(DoNextUpdate(syncType, callback));
            }
        }

        public void Flush(Action<bool> callback)
        {
            Flush(SyncType.Synchronous, callback);
        }

        private MonoBehaviour _coroutineBehaviour;
        private Coroutine _updateTask;
        /// <summary>
        /// Starts true; set false on timeouts and when UpdateTask shuts down, and DoNextUpdate
        /// waits on it after calling Reconnect.
        /// </summary>
        private bool _isConnected = true;

        private GGSyncManager.UpdateStatus _updateStatus;
        /// <summary>
        /// Result of the last DoNextUpdate, read after UpdateTask exits to choose between the
        /// connection and the sync error event.
        /// </summary>
        private GGSyncManager.ReturnCode _returnCode;
        private GGSyncManager.ErrorStatus _errorStatus;

        private float _nextUpdateTime;

        private GGMutableSnapshot                _gameState = new GGMutableSnapshot();
        /// <summary>
        /// Callbacks from asynchronous Flush calls, answered one per UpdateTask pass in FIFO order.
        /// </summary>
        private Queue<Action<bool>>              _flushRequests = new Queue<Action<bool>>();
        /// <summary>
        /// Raw response text from the latest command, reset to empty before each send.
        /// </summary>
        private string                           _returnResponse = string.Empty;
        private GGSyncObject                     _lastPayload = new GGSyncObject();

        public void Reconnect()
        {
            DoReconnect();
        }

        /// <summary>
        /// Raises CNX_WAITING at most once per CONNECTION_TIMEOUT_RETHROW seconds. Example:
        /// disconnected at t=100 and called every frame, it fires on the first frame after 105,
        /// resets the time, then fires again after 110.
        /// </summary>
        protected void RethrowConnectionError()
        {
            if (UnityEngine.Time.time - _disconnectionTime > CONNECTION_TIMEOUT_RETHROW)
            {
                Debug.LogError("!!! Re-throw connection error event!");
                _disconnectionTime = UnityEngine.Time.time;
                if (OnConnectionErrorEvent != null)
                    OnConnectionErrorEvent.Invoke("CNX_WAITING");
            }
        }

        //------------------------
        // Private
        //------------------------
        private void Start(MonoBehaviour coroutineBehaviour)
        {
            // The behaviour must be stored before DoStart and the coroutine, since Flush and the
            // update task both start coroutines on it.
            _coroutineBehaviour = coroutineBehaviour;
            DoStart();

            // Only one instance of the update task can be active.
            if (_updateTask == null)
            {
                // _updateTask is per instance, so the error branch is reached only if the same
                // instance is passed to CreateInstance twice.
                _updateTask = _coroutineBehaviour.StartCoroutine(UpdateTask());
            }
            else
            {
                string message = "[GGSyncManager] Failed to start update task!";
                Globals.RecordException("GGSyncException", message);
                GGAnalyticsHelper.SendSaveEvent("ggsync_startup_failed");
                Debug.LogError(message);
            }
        }

        /// <summary>
        /// Background loop that runs while the status is Ok. Each pass either answers one queued
        /// flush request or waits for pending actions, then awaits one DoNextUpdate. When the loop
        /// ends it reports the shutdown and marks the manager disconnected.
        /// </summary>
        private IEnumerator UpdateTask()
        {
            Debug.LogWarning("[GGSyncManager] Starting update task...");

            do
            {
                if (_updateStatus != UpdateStatus.Ok)
                {
                    Globals.RecordException("SYNC_BREAK", "broke out of the update task: " + _updateStatus);
                    Debug.LogError("[GGSyncManager] Broke out of the update task: " + _updateStatus);
                    break;
                }

                Action<bool> flushRequest = null;

                if (_flushRequests.Count > 0)
                {
                    flushRequest = _flushRequests.Dequeue();

                    if (_pendingSnapshots.Count == 0)
                    {
                        // A flush request with nothing pending succeeds at once without contacting
                        // the server.
                        flushRequest(true);
                        yield return null;
                        ResetUpdateTimer();
                        continue;
                    }
                }
                else
                {
                    // Do nothing until the next batch period.
                    if (Time.time < _nextUpdateTime)
                    {
                        yield return null;
                        continue;
                    }

                    // If there's no data to update, don't bother with the server.
                    if (_pendingSnapshots.Count == 0)
                    {
                        yield return null;
                        ResetUpdateTimer();
                        continue;
                    }
                }

                // The no-op callback is non-null, so DoNextUpdate takes the managed path and
                // drains the queue up to the first wallet transaction rather than sending a single
                // action.
                yield return DoNextUpdate(SyncType.Asynchronous, result => { });

                // Notify the flush callback.
                if (_updateStatus == UpdateStatus.Ok)
                {
                    if (flushRequest != null) flushRequest(true);
                }
                else
                {
                    // In this case, the update task stops after the callback.
                    if (flushRequest != null) flushRequest(false);
                    // In a do-while, continue jumps to the while condition, which is now false, so
                    // the loop ends and the shutdown code below runs.
                    continue;
                }

                yield return null;
                ResetUpdateTimer();
            } while (_updateStatus == UpdateStatus.Ok);

            string savingEventMessage = "SYNC_SHUTDOWN";
            string message = string.Format("GGSyncManager shutdown: status={0}, code={1}, message={2}", _updateStatus, _errorStatus.code, _errorStatus.message);
            var shutdownData = new Dictionary<string, string>();
            shutdownData.Add("sync_shutdown", !string.IsNullOrEmpty(_errorStatus.code) ? _errorStatus.code : "unknown");
            Globals.RecordException(savingEventMessage, message, shutdownData);
            GGAnalyticsHelper.SendSaveEvent(_errorStatus.code);

            // This means the asynchronous task has bombed, which is catastrophic.
            Debug.LogError(string.Format("[GGSyncManager] exited with an error! This is a catastrophic failure: status={0}, code={1}, message={2}", _returnCode, _errorStatus.code, _errorStatus.message));

            // A timeout that survived the retry logic becomes a give-up connection event; every
            // other failure is reported as a sync error with the stored code and message.
            if (_returnCode == ReturnCode.TIMEOUT)
            {
                if (OnConnectionErrorEvent != null)
                    OnConnectionErrorEvent.Invoke("CNX_GIVEUP");
            }
            else
            {
                if (OnSyncErrorEvent != null)
                    OnSyncErrorEvent.Invoke(_errorStatus.code, _errorStatus.message);
            }

            _isConnected = false;
        }

        private void ResetUpdateTimer()
        {
        }

        /// <summary>
        /// Sends queued actions and reports success through flushRequest. Offline type or an empty
        /// queue succeed without a request. Otherwise the chosen actions are packed into commands
        /// and sent one at a time; asynchronous sends are polled every frame with timeout handling.
        /// </summary>
        private IEnumerator DoNextUpdate(SyncType syncType, Action<bool> flushRequest)
        {
            if (syncType == SyncType.Offline)
            {
                Debug.LogWarning("GGSyncManager updated with syncType=Offline -- was this intentional?");
                if (flushRequest != null) flushRequest(true);
                yield break;
            }

            if (_pendingSnapshots.Count == 0)
            {
                if (flushRequest != null) flushRequest(true);
                yield break;
            }

            // Compile all pending snapshots into a single API request.
            // NOTE: bloating the server update form may cause issues?

            List<GGSyncAction> listSnapshots = new List<GGSyncAction>();

            // With a callback, actions are dequeued until the queue is empty or a wallet
            // transaction has been taken. Example: queue [A, W, B] with W a wallet transaction
            // gives the batch [A, W] and leaves B queued.
            if (flushRequest != null)
            {
                // Managed flush: take only the actions we need to get stable.
                while (_pendingSnapshots.Count > 0)
                {
                    GGSyncAction action = _pendingSnapshots.Dequeue();
                    listSnapshots.Add(action);

                    if (GGSyncManager.EnableSingleWalletTransaction())
                    {
                        if (action.IsWalletTransaction())
                            break;
                    }
                }
            }
            else
            {
                // Gradual update: take only the first item in the queue.
                GGSyncAction action = _pendingSnapshots.Dequeue();
                // Without a callback only one action is sent; the earlier count check guarantees
                // the queue is not empty here.
                listSnapshots.Add(action);
            }

            List<ISyncCommand> listServerActions = null;
            listServerActions = GeneratePackedServerActionListFromSnapshotList(listSnapshots);
            
            if (listServerActions == null || listServerActions.Count == 0)
            {
                Debug.LogError("[GGSyncManager] Snapshots in the queue generated an empty server action list. Something went horribly wrong.");
                // The actions already dequeued for this batch are dropped, and the Error status
                // also stops UpdateTask.
                ThrowInternalError("INVALID_SNAPSHOT", "Failed to generate server actions from the snapshot queue.");
                if (flushRequest != null) flushRequest(false);
                
                // Requests in the queue may be malformed this point, so just give up here.
                yield break;
            }

            // If we've batched up multiple things to sync, create a single sequence action instead.
            if (listServerActions.Count > 1)
            {
                // Example: three packed commands become one sequence command, so the loop below
                // sends a single request.
                SequenceServerAction sequenceServerAction = CreateSequenceServerAction(listServerActions);
                listServerActions.Clear();
                listServerActions.Add(sequenceServerAction);
            }

            ReturnCode returnCode = ReturnCode.WaitingForResponse;
            for (int i = 0; i < listServerActions.Count; ++i)
            {
                ISyncCommand serverAction = listServerActions[i];
                float requestTime = UnityEngine.Time.time;
                bool warningThrown = false;

                returnCode = ReturnCode.WaitingForResponse;
                _returnResponse = string.Empty;
                // returnCode is captured by the callback, so a reply arriving in a later frame
                // updates the variable the polling loop reads.
                ExecuteSyncCommand(serverAction,
                    (ResponseStatus response, ErrorStatus error) =>
                    {
                        returnCode = response.returnCode;
                        _returnResponse = response.response;

                        if (returnCode != ReturnCode.Success)
                        {
                            // The error is stored only on failure, so a success leaves the
                            // previous error code and message in place.
                            _errorStatus = error;
                        }
                    }
                );

                // Note: asynchronous batched updates will never throw a timeout error!
                // The batched update does continuously handle timeouts, though.

                if (syncType == SyncType.Synchronous)
                {
                    // No polling here: any code other than Success, including a still-pending
                    // reply, fails the flush and sets Error.
                    if (returnCode != ReturnCode.Success)
                    {
                        _updateStatus = UpdateStatus.Error;
                        break;
                    }
                }
                else
                {
                    while (returnCode == ReturnCode.WaitingForResponse)
                    {
                        if (!warningThrown)
                        {
                            // The warning is raised once per request, and the timeout check runs
                            // only on later frames after it, so a timeout needs at least 11 s and
                            // one frame past the warning.
                            if (Time.time > requestTime + CONNECTION_TIMEOUT_WARNING)
                            {
                                Debug.LogWarning(string.Format(" !!! Server connection timeout warning !!! -- {0}",
                                    (Time.time - requestTime)));
                                warningThrown = true;
                                if (OnConnectionWarningEvent != null)
                                    OnConnectionWarningEvent.Invoke(true);
                            }
                        }
                        else if (Time.time > requestTime + CONNECTION_TIMEOUT_ERROR)
                        {
                            returnCode = ReturnCode.TIMEOUT;
                            _errorStatus.code = "TIMEOUT";
                            _errorStatus.message = string.Format("Timed out waiting for response to action: {0}",
                                serverAction.ActionID);
                            break;
                        }

                        yield return null;
                    }
                }
                
                if (warningThrown)
                {
                    // Clears a warning shown for this request, whether it ended in a reply or a
                    // timeout.
                    if (OnConnectionWarningEvent != null)
                        OnConnectionWarningEvent.Invoke(false);
                }

                if (returnCode == ReturnCode.TIMEOUT)
                {
                    // Waits up to CONNECTION_TIMEOUT_AUTO_RECONNECT seconds for the reconnect
                    // before telling listeners.
                    _isConnected = false;
                    _disconnectionTime = Time.time;
                    Reconnect();

                    while (_isConnected == false)
                    {
                        yield return null;

                        if (Time.time - _disconnectionTime > CONNECTION_TIMEOUT_AUTO_RECONNECT)
                            break;
                    }
                    
                    if (_isConnected == false)
                    {
                        Fabric.Crashlytics.Crashlytics.Log("CNX_TIMEOUT");

                        if (OnConnectionErrorEvent != null)
                            OnConnectionErrorEvent.Invoke("CNX_TIMEOUT");

                        _isConnected = false;
                        _disconnectionTime = Time.time;

                        // With no time limit, this loop holds the coroutine until _isConnected is
                        // true, repeating CNX_WAITING every CONNECTION_TIMEOUT_RETHROW seconds
                        // through RethrowConnectionError.
                        while (_isConnected == false)
                        {
                            RethrowConnectionError();
                            yield return null;
                        }
                    }

                    // Together with the loop's ++i this sends the same command again; with one
                    // packed command, i goes 0, -1, then back to 0.
                    i -= 1;
                    Debug.LogWarning("[GGSyncManager] Trying to sync last action again...");
                    continue;
                }
                else if (returnCode != ReturnCode.Success)
                {
                    _updateStatus = UpdateStatus.Error;
                    break;
                }
            }

            // Stored for UpdateTask, which reads it after shutdown to pick the error event.
            _returnCode = returnCode;

            // Manual requests get a callback after every request is finished.
            if (flushRequest != null)
            {
                flushRequest(returnCode == ReturnCode.Success);
            }
        }

        //------------------------
        // Action dispatch/processing
        //------------------------

        private List<ISyncCommand> GenerateServerActionListFromSnapshot(GGSyncAction snapshot)
        {
            // Builds one server command per SyncAction in a single snapshot, with no merging; a
            // null from CreateServerAction makes the whole result null.
            var listServerActions = new List<ISyncCommand>();

            List<SyncAction> listActions = snapshot.Payload;
            for (int i = 0; i < listActions.Count; ++i)
            {
                var action = listActions[i];
                var serverAction = CreateServerAction(action.ServerActionType, action.Patch);

                if (serverAction != null)
                {
                    listServerActions.Add(serverAction);
                }
                else
                {
                    Debug.LogError(string.Format("[GGSyncManager] Failed to generate server action from sync action: Action={0} Command={1}", action.Name, action.ServerActionType));
                    return null;
                }
            }

            return listServerActions;
        }

        /// <summary>
        /// Walks every SyncAction of every snapshot in order. It merges runs of the same command
        /// type into one patch dictionary and emits a command each time the type changes, plus one
        /// for the last run. Example: patch a, patch b, save c, patch d become patch(a+b), save(c),
        /// patch(d). Any failure returns null.
        /// </summary>
        private List<ISyncCommand> GeneratePackedServerActionListFromSnapshotList(List<GGSyncAction> listSnapshots)
        {
            var listServerActions = new List<ISyncCommand>();
            SyncCommandType currActionType = SyncCommandType.Undefined;

            var mergedAction = new Dictionary<string, GGSyncObject>();

            // Merge all actions of the same type into one action.
            for (int i = 0; i < listSnapshots.Count; ++i)
            {
                var snapshot = listSnapshots[i];

                for (int j = 0; j < snapshot.Payload.Count; ++j)
                {
                    SyncAction action = snapshot.Payload[j];
                
                    switch (action.ServerActionType)
                    {
                        case SyncCommandType.Undefined:
                            Debug.LogError("[GGSyncManager] Tried to apply an undefined action type!");
                            return null;

                        default:
                            // On the first action currActionType is Undefined, so packing fails
                            // but mergedAction is empty and only the type is set.
                            if (!CanPackServerActions(action.ServerActionType, currActionType))
                            {
                                if (mergedAction.Count > 0)
                                {
                                    var serverAction = CreateServerAction(currActionType, mergedAction);

                                    if (serverAction != null)
                                    {
                                        listServerActions.Add(serverAction);
                                    }
                                    else
                                    {
                                        Debug.LogError(string.Format("[GGSyncManager] Failed to generate server action from sync action: ActionID={0}", currActionType));
                                        return null;
                                    }
                                }

                                mergedAction.Clear();
                                currActionType = action.ServerActionType;
                            }

                            // Patches of every command type are merged with the patch rule into
                            // the shared dictionary; the run's type decides which command is built
                            // from it.
                            var success = GGSyncAction.ApplyAction(SyncCommandType.patch, action.Patch, mergedAction);
                            if (!success)
                            {
                                Debug.LogError("[GGSyncManager] Failed to generate packed server action list!");
                                return null;
                            }
                            break;
                    }
                }
            }

            // Process this, because it is leftover.
            var lastServerAction = CreateServerAction(currActionType, mergedAction);

            if (lastServerAction != null)
            {
                listServerActions.Add(lastServerAction);
            }
            else
            {
                string message = string.Format("[GGSyncManager] Failed to generate server action from sync action: ActionID={0}", currActionType);
                Globals.RecordException("CREATE_FAILED", message);
                Debug.LogError(message);
                return null;
            }

            return listServerActions;
        }

        /// <summary>
        /// Only identical types pack, and sequence commands never pack, even with each other.
        /// </summary>
        private bool CanPackServerActions(SyncCommandType actionType1, SyncCommandType actionType2)
        {
            if (actionType1 != actionType2)
            {
                return false;
            }
            
            if (actionType1 == SyncCommandType.sequence)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keys are the list indices as strings, "0" to "n-1", so the sequence keeps the send
        /// order.
        /// </summary>
        private SequenceServerAction CreateSequenceServerAction(List<ISyncCommand> listServerActions)
        {
            var dictServerActions = new Dictionary<string, ISyncCommand>();

            for (int i = 0; i < listServerActions.Count; ++i)
            {
                dictServerActions[i.ToString()] = listServerActions[i];
            }

            return new SequenceServerAction { Items = dictServerActions };
        }

        /// <summary>
        /// Each handled type wraps the same serialized pairs in its own command class; any other
        /// type, including Undefined and sequence, logs and returns null.
        /// </summary>
        private static ISyncCommand CreateServerAction(SyncCommandType serverActionType, Dictionary<string, GGSyncObject> patch)
        {
            switch (serverActionType)
            {
                case SyncCommandType.save:
                {
                    SaveServerAction action = new SaveServerAction();
                    action.Data = SerializePatchToKeyValuePairs(patch);
                    return action;
                }
                case SyncCommandType.patch:
                {
                    PatchServerAction action = new PatchServerAction();
                    action.Data = SerializePatchToKeyValuePairs(patch);
                    return action;
                }
                case SyncCommandType.unsafe_patch:
                {
                    UnsafePatchServerAction action = new UnsafePatchServerAction();
                    action.Data = SerializePatchToKeyValuePairs(patch);
                    return action;
                }
                case SyncCommandType.clear_file:
                {
                    ClearFileServerAction action = new ClearFileServerAction();
                    action.Data = SerializePatchToKeyValuePairs(patch);
                    return action;
                }
                default:
                {
                    Debug.LogError(string.Format("[GGSyncManager] Unhandled server action type: {0}", serverActionType));
                    return null;
                }
            }
        }

        /// <summary>
        /// Makes one pair per dictionary entry, each value written as JSON, in the dictionary's key
        /// enumeration order; an empty patch gives an empty array.
        /// </summary>
        private static GGKeyValuePair[] SerializePatchToKeyValuePairs(Dictionary<string, GGSyncObject> patch)
        {
            var array = new GGKeyValuePair[patch.Count];
            var keys = patch.Keys.ToArray();

            for (int i = 0; i < patch.Count; ++i)
            {
                ref var val = ref array[i];
                val = new GGKeyValuePair { key = keys[i], value = patch[keys[i]].WriteToJson() };
            }

            return array;
        }

        //--- Server update helpers
        public static bool EnableSingleWalletTransaction()
        {
            // Always true, so a managed flush in DoNextUpdate always stops right after the first
            // wallet transaction.
            return true;
        }

        //--- Error status
        protected struct ErrorStatus
        {
            public string code; // Computer-readable error string, one word
            public string message; // Human-redable error message, can be localized in the future
        }

        /// <summary>
        /// Ok until a request or internal error sets Error; only Error is assigned in this class,
        /// and Error stops UpdateTask.
        /// </summary>
        private enum UpdateStatus
        {
            Ok,
            Error
        }

        protected enum ReturnCode
        {
            WaitingForResponse = 0, // Request is still working
            
            Success = 1, // Request has successfully completed
            ERROR = 1000, // Request has failed
            TIMEOUT = 1001, // Request timed out
        }

        /// <summary>
        /// Filled by the ExecuteSyncCommand implementation and passed to DoNextUpdate's callback.
        /// </summary>
        protected struct ResponseStatus
        {
            public ReturnCode returnCode;
            public string response;
        }

        //inspector helpers
        public bool GameStateHasData(string fileId)
        {
            // Looks up the stored file and applies the same emptiness rules as SyncObjectHasData.
            GGSyncObject gameState = GetGameState(fileId);
            return SyncObjectHasData(fileId, gameState);
        }

        /// <summary>
        /// The two protected ids use their own data checks; any other file has data when its sync
        /// object is not empty.
        /// </summary>
        public bool SyncObjectHasData(string fileId,GGSyncObject data)
        {
            if(fileId == "_ownedMonsters")
            {
                return SyncData_OwnedMonsters.HasData(data);
            }else if(fileId == "Level_Home")
            {
                return SyncData_Level.HasData(data);
            }

            if(data.IsEmpty())
            {
                return false;
            }
            else
            {
                return true;
            }
        }


    }
}
