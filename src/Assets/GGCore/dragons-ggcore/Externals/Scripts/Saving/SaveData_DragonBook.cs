/*
 * Records two lists of breed names, seen and discovered, in two interchangeable forms: a sync
 * object keyed by SyncData_DragonBook.Keys through the GGSyncUtils list helpers, and a binary
 * record of a format number followed by each list as a count and then its strings. Write and Read
 * must keep the same order, seen list first and discovered list second.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons.Saving {
    public class SyncData_DragonBook : GGSyncObject {
        public enum Keys {
            SeenBreeds,
            DiscoveredBreeds,
        }
    }

    public class SaveData_DragonBook: IBinarySerialization, ISyncObject {
        public const int Format = 1;

        public List<string> seenBreeds = new List<string>();
        public List<string> discoveredBreeds = new List<string>();
        
        public SaveData_DragonBook() { }

        public GGSyncObject Export() {
            var ret = new SyncData_DragonBook();

            ret.SetValue(SyncData_DragonBook.Keys.SeenBreeds, GGSyncUtils.SerializeList(seenBreeds));
            ret.SetValue(SyncData_DragonBook.Keys.DiscoveredBreeds, GGSyncUtils.SerializeList(discoveredBreeds));

            return ret;
        }

        public void Import(GGSyncObject syncData) {
            seenBreeds = GGSyncUtils.TryDeserializeList<string>(syncData, SyncData_DragonBook.Keys.SeenBreeds);
            discoveredBreeds = GGSyncUtils.TryDeserializeList<string>(syncData, SyncData_DragonBook.Keys.DiscoveredBreeds);
        }

        public void Write(GGBinaryWriter w) {
            w.Write(Format);

            w.Write(seenBreeds.Count);
            for (int i = 0; i < seenBreeds.Count; i++) {
                w.Write(seenBreeds[i]);
            }
            w.Write(discoveredBreeds.Count);
            for (int i = 0; i < discoveredBreeds.Count; i++) {
                w.Write(discoveredBreeds[i]);
            }
        }

        /// <summary>
        /// Each list is cleared before it is filled, so a Read into a reused object replaces the
        /// contents instead of appending; for example, stored counts 2 and 0 leave two seen names
        /// and an empty discovered list.
        /// </summary>
        public void Read(GGBinaryReader r) {
            var version = r.Read<int>();

            if (version >= 1) {
                seenBreeds.Clear();
                var count = r.Read<int>();
                for (int i = 0; i < count; i++) {
                    seenBreeds.Add(r.Read<string>());
                }

                discoveredBreeds.Clear();
                count = r.Read<int>();
                for (int i = 0; i < count; i++) {
                    discoveredBreeds.Add(r.Read<string>());
                }
            }
        }
    }
}
