/*
 * Defines the kinds of change a sync batch can carry. Each subclass builds Patch, a map from file
 * id to GGSyncObject, in its constructor and names the command type it maps to.
 * GGSyncAction.ApplyAction reads ServerActionType to decide whether the data replaces, patches or
 * clears the file.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public abstract class SyncAction
    {
        public abstract string Name { get; }
        protected SyncAction()
        {
        }

        /// <summary>
        /// Subclasses that do not override this are applied as patches.
        /// </summary>
        public virtual SyncCommandType ServerActionType
        {
            get { return SyncCommandType.patch; }
        }

        public Dictionary<string, GGSyncObject> Patch { get; protected set; }
    }

    public class SyncAction_ReplaceFile : SyncAction
    {
        public SyncAction_ReplaceFile(string fileId, GGSyncObject fileData)
        {
            if (GGSyncManager.IsFileProtected(fileId))
            {
                // check if a full file would be replaced with an empty one
                bool payloadHasData = GGSyncManager.Instance.SyncObjectHasData(fileId, fileData);
                bool currentFileHasData = GGSyncManager.Instance.GameStateHasData(fileId);
                // This only reports that a protected file would be emptied. The action is still
                // built, and ApplyAction refuses it when it runs.
                if (currentFileHasData && !payloadHasData)
                {
                    var err = "Created a save action that would clear a protected file: " + fileId;
                    Debug.LogError(err);
                    Crashlytics.SetKeyValue("ploss_key", fileId);
                    Globals.RecordException("ProgressLossException", err, null);
                    GGAnalyticsHelper.SendSaveEvent("ploss_create");
                }
            }

            // Wraps the data in a new GGSyncObject built from fileData, stored under the single
            // file id.
            Patch = new Dictionary<string, GGSyncObject>
                {
                    { fileId, new GGSyncObject(fileData) }
                };
        }

        public override string Name
        {
            get { return "replace"; }
        }

        public override SyncCommandType ServerActionType
        {
            get { return SyncCommandType.save; }
        }
    }

    /// <summary>
    /// Keeps the base ServerActionType, so it is applied as a patch.
    /// </summary>
    public class SyncAction_PatchFile : SyncAction
    {
        public SyncAction_PatchFile(string fileId, GGSyncObject patchData)
        {
            Patch = new Dictionary<string, GGSyncObject>
                {
                    { fileId, new GGSyncObject(patchData) }
                };
        }

        public override string Name
        {
            get { return "patch"; }
        }
    }

    public class SyncAction_UnsafePatchFile : SyncAction
    {
        public SyncAction_UnsafePatchFile(string fileId, GGSyncObject patchData)
        {
            Patch = new Dictionary<string, GGSyncObject>
            {
                { fileId, new GGSyncObject(patchData) }
            };
        }

        public override string Name
        {
            get { return "unsafe_patch"; }
        }

        /// <summary>
        /// ApplyAction handles this exactly like patch, and only the command type differs.
        /// </summary>
        public override SyncCommandType ServerActionType
        {
            get { return SyncCommandType.unsafe_patch; }
        }
    }

    public class SyncAction_ClearFile : SyncAction
    {
        public SyncAction_ClearFile(string fileId)
        {
            // The empty object is not read when the action is applied, because clear_file puts a
            // new empty object at each key.
            Patch = new Dictionary<string, GGSyncObject>
            {
                { fileId, new GGSyncObject() }
            };
        }

        public override string Name
        {
            get { return "clear_file"; }
        }

        public override SyncCommandType ServerActionType
        {
            get { return SyncCommandType.clear_file; }
        }
    }
}
