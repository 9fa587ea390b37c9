/*
 * Defines the command objects for the server, with one class per SyncCommandType. Each class fixes
 * its ActionID and carries key-value pairs serialised by Newtonsoft.Json under "data". The
 * exception is the sequence command, which holds named nested commands under "items".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class ClearFileServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.clear_file; } }
        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }

    public class SaveServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.save; } }
        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }

    public class PatchServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.patch; } }
        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }

    public class UnsafePatchServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.unsafe_patch; } }
        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }

    public class SequenceServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.sequence; } }
        /// <summary>
        /// Values are ISyncCommand, so a sequence can hold any of these commands, including another
        /// sequence.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public Dictionary<string, ISyncCommand> Items { get; set; }
    }
}
