/*
 * GGSyncAction groups SyncActions into one batch and applies them in order to a game-state map.
 * Before a non-offline batch runs, it copies every file the batch touches; if any action is
 * rejected, those copies are put back and the batch stays unconsumed. Once a batch succeeds it is
 * marked consumed, so it cannot run again, and its payload is meant to be read only after that.
 * ApplyAction interprets each action by its command type and refuses saves that would empty a
 * protected file that currently has data.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public sealed class GGSyncAction
    {
        /// <summary>
        /// Counts Execute calls that pass the initial checks, whether or not they later fail.
        /// </summary>
        private static uint _action_counter = 0;

        /// <summary>
        /// Receives the entries that WriteToLog builds and is trimmed to the most recent 30.
        /// </summary>
        public static Queue<GGSyncObject> JsonFileQueue = new Queue<GGSyncObject>();

        /// <summary>
        /// Carries a payload under the single key "Payload" and is named __push__ or __flush__
        /// depending on isFlush.
        /// </summary>
        private class FakeSyncAction_Push : SyncAction
        {
            private bool _isFlush;
            public FakeSyncAction_Push(GGSyncObject lastPayload, bool isFlush)
            {
                _isFlush = isFlush;
                Patch = new Dictionary<string, GGSyncObject>
                {
                    { "Payload", lastPayload }
                };
            }

            public override string Name { get { return !_isFlush ? "__push__" : "__flush__"; } }
        }

        private static uint _patch_counter = 0;

        public SyncType syncType { get; private set; }
        /// <summary>
        /// Set only by a fully successful Execute, so a rejected batch can be executed again.
        /// </summary>
        private bool _isConsumed;

        public GGSyncAction(SyncType type)
        {
            syncType = type;
        }

        public GGSyncAction(SyncType type, SyncAction action)
        {
            syncType = type;
            Add(action);
        }

        private readonly List<SyncAction> _payload = new List<SyncAction>();

        /// <summary>
        /// Reading the payload before consumption only logs an error, and the list is still
        /// returned.
        /// </summary>
        public List<SyncAction> Payload
        {
            get
            {
                if (_isConsumed==false)
                {
                    Debug.LogError("Tried to read the payload for a sync action that was not applied to the game state!");
                }
                return _payload;   
            }
        }

        public bool IsWalletTransaction()
        {
            return false;
        }

        /// <summary>
        /// Adding after consumption logs an error, but the action is still appended.
        /// </summary>
        public void Add(SyncAction action)
        {
            if (_isConsumed)
            {
                Debug.LogError("Tried to modify a sync action that was already consumed!");
            }
            _payload.Add(action);
        }

        /// <summary>
        /// Returns false without changing gameState when the batch is already consumed or empty.
        /// </summary>
        public bool Execute(Dictionary<string, GGSyncObject> gameState)
        {
            if (_isConsumed)
            {
                ThrowSyncException("ALREADY_CONSUMED", "Tried to execute a sync action that was already consumed!");
                return false;
            }

            if (_payload.Count == 0)
            {
                ThrowSyncException("EMPTY_ACTION", "Tried to execute an empty sync action!");
                return false;
            }

            _action_counter++;

            // Copies are needed because ApplyPatch changes stored GGSyncObjects in place. Offline
            // batches take no copies, so their rejected actions cannot be undone.
            Dictionary<string, GGSyncObject> backup = syncType != SyncType.Offline ? CopyTouchedFiles(gameState) : null;

            for (int i = 0; i < _payload.Count; i++)
            {
                var action = _payload[i];
                var dataCollection = action.Patch;

                if (dataCollection == null)
                {
                    ThrowSyncException("NULL_PATCH", "Failed to apply action: patch is null!");
                    return false;
                }

                // Actions run in payload order, and each one sees the state left by the ones
                // before it.
                bool actionOk = ApplyAction(action.ServerActionType, dataCollection, gameState);

                // An offline batch ignores a rejected action and goes on with the next one, and it
                // still ends up consumed.
                if (!actionOk && syncType!=SyncType.Offline)
                {
                    ThrowSyncException("ACTION_FAILED", "Failed to apply action, action was rejected: "+action.ServerActionType);
                    // Each backup entry restores a file to its state before the batch. Example: if
                    // "inv" was absent and an earlier patch created it, its null entry removes it
                    // again.
                    foreach (var pair in backup)
                    {
                        if (pair.Value == null) gameState.Remove(pair.Key);
                        else gameState[pair.Key] = pair.Value;
                    }
                    return false;
                }
            }

            _isConsumed = true;
            return true;
        }

        /// <summary>
        /// Applies one command to dst and returns false when the command is refused or unknown.
        /// Changes made before a refusal stay in dst, and Execute undoes them for non-offline
        /// batches.
        /// </summary>
        public static bool ApplyAction(SyncCommandType actionType, Dictionary<string, GGSyncObject> src,Dictionary<string, GGSyncObject> dst)
        {
            switch (actionType)
            {
                // Values in src are ignored, and each listed file becomes a new empty object.
                case SyncCommandType.clear_file:
                    foreach (var pair in src)
                    {
                        dst[pair.Key] = new GGSyncObject();
                    }
                    break;

                // After the protected-file check, each file is replaced by the src object itself,
                // not by a copy.
                case SyncCommandType.save:
                    foreach (var pair in src)
                    {
                        string fileId = pair.Key;
                        if (GGSyncManager.IsFileProtected(fileId))
                        {
                            // check if a full file would be replaced with an empty one
                            bool payloadHasData = GGSyncManager.Instance.SyncObjectHasData(fileId, pair.Value);
                            bool currentFileHasData = GGSyncManager.Instance.GameStateHasData(fileId);
                            if (currentFileHasData && !payloadHasData)
                            {
                                var err = "Detected a save action that would clear a protected file: " + fileId;
                                Globals.RecordException("ProgressLossException", err,
                                    new Dictionary<string, string>() {{"ploss_key", fileId}});
                                GGAnalyticsHelper.SendSaveEvent("ploss_apply");

                                // Keys written earlier in this loop remain in dst.
                                return false;
                            }
                        }

                        dst[pair.Key] = pair.Value;
                    }
                    break;

                case SyncCommandType.patch:
                    ApplyPatch(src, dst);
                    break;

                // Handled exactly like patch here.
                case SyncCommandType.unsafe_patch:
                    ApplyPatch(src, dst);
                    break;

                default:
                    Debug.LogError("Unhandled action type: " + actionType);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Merges each patch into the existing file object in place, or into a new empty one when
        /// the file is missing, and then stores it.
        /// </summary>
        private static void ApplyPatch(Dictionary<string, GGSyncObject> src,Dictionary<string, GGSyncObject> dst)
        {
            foreach (var pair in src)
            {
                GGSyncObject file;
                if (!dst.TryGetValue(pair.Key, out file))
                {
                    file = new GGSyncObject();
                }
                file.ApplyPatch(pair.Value);
                dst[pair.Key] = file;
            }
        }

        public static void LogPushToJsonFileQueue(GGSyncObject lastPayload, bool isFlush)
        {
        }

        /// <summary>
        /// Builds one log entry with the counter, a copy of each file in gameState and each
        /// action's patch. Keys are index_name, plus _offline for offline batches: action 0 named
        /// "patch" in an offline batch gives "0_patch_offline".
        /// </summary>
        private static void WriteToLog(int counter,List<SyncAction> actions,Dictionary<string, GGSyncObject> gameState,SyncType syncType )
        {
            GGSyncObject o = new GGSyncObject();
            o.SetValue("Count", counter);

            if (gameState!=null)
            {
                GGSyncObject gs = new GGSyncObject();
                foreach (KeyValuePair<string, GGSyncObject> pair in gameState)
                {
                    gs.SetValue(pair.Key, new GGSyncObject(pair.Value));
                }
                o.SetValue("GameState", gs);
            }

            for (int i = 0; i < actions.Count; i++)
            {
                GGSyncObject ao = new GGSyncObject();
                foreach (KeyValuePair<string, GGSyncObject> pair in actions[i].Patch)
                {
                    ao.SetValue(pair.Key, new GGSyncObject(pair.Value));
                }
                o.SetValue(string.Format("{0}_{1}", i, actions[i].Name) + (syncType != SyncType.Offline ? string.Empty : "_offline"), ao);
            }

            JsonFileQueue.Enqueue(o);
            // After the 31st entry is queued, the oldest entry is dropped, which keeps 30.
            if (JsonFileQueue.Count > 30)
            {
                JsonFileQueue.Dequeue();
            }
        }

        // Copies the files this action's patches touch (null where a file is absent), to put them back if the action is rejected.
        private Dictionary<string, GGSyncObject> CopyTouchedFiles(Dictionary<string, GGSyncObject> gameState)
        {
            var copy = new Dictionary<string, GGSyncObject>();
            foreach (var action in _payload)
            {
                // Null patches are skipped here, and Execute reports them when it reaches them.
                if (action.Patch == null) continue;
                foreach (var key in action.Patch.Keys)
                {
                    GGSyncObject file;
                    // Absent or null files are stored as null so that rollback removes them. A key
                    // touched by several actions gets the same copy each time, because gameState
                    // has not changed yet.
                    copy[key] = gameState.TryGetValue(key, out file) && file != null ? new GGSyncObject(file) : null;
                }
            }
            return copy;
        }

        /// <summary>
        /// Despite the name, nothing is thrown: the error is recorded through Globals and logged,
        /// and callers return false themselves.
        /// </summary>
        private static void ThrowSyncException(string errorCode, string errorMessage)
        {
            Globals.RecordException(errorCode, errorMessage, new Dictionary<string, string>()
            {
                {"sync_exception", errorCode}
            });

            Debug.LogError("sync_exception=" + errorCode + ", message=" + errorMessage);
        }
    }
}
