/*
 * Holds a game state as a map from file name to GGSyncObject. The map is changed through
 * GGSyncAction.Execute, which applies a batch of patches in order and restores touched files when
 * a non-offline batch is rejected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGMutableSnapshot
    {
        private static uint s_count = 1;
        private readonly Dictionary<string, GGSyncObject> _fileData = new Dictionary<string, GGSyncObject>();

        public Dictionary<string, GGSyncObject>.KeyCollection fileNames { get { return _fileData.Keys; } }

        /// <summary>
        /// Returns Execute's result, and the action mutates _fileData directly.
        /// </summary>
        public bool ConsumeAction(GGSyncAction syncAction)
        {
            return syncAction.Execute(_fileData);
        }

        public bool HasFile(string filename)
        {
            return _fileData.ContainsKey(filename);
        }

        /// <summary>
        /// A missing file yields a fresh empty object that is not stored, so changes to it do not
        /// reach the snapshot.
        /// </summary>
        public GGSyncObject GetFile(string filename)
        {
            GGSyncObject result;
            if (_fileData.TryGetValue(filename, out result))
            {
                return result;
            }
            return new GGSyncObject();
        }

        public bool IsEmpty()
        {
            return _fileData.Count == 0;
        }

        /// <summary>
        /// Nests every file under its name in one object and logs that object as a single JSON
        /// string.
        /// </summary>
        public void Print()
        {
            GGSyncObject o = new GGSyncObject();
            foreach (var pair in _fileData)
            {
                o.SetValue(pair.Key, pair.Value);
            }
            Debug.Log(o.WriteToJson());
        }

        public void Clear()
        {
            _fileData.Clear();
        }
    }
}
