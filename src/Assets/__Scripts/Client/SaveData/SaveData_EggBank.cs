/*
 * Saves and restores the egg bank's collected eggs by name. The class holds no state of its own:
 * every path reads from or writes to GGEggBankManager. Export and Import use a serialized string
 * list under the CollectedEggs key, while Write and Read use a count followed by that many names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

public class SyncData_EggBank : GGSyncObject {
    public enum Keys
    {
        CollectedEggs   // List<string> : names of collected eggs
    }

    public SyncData_EggBank() : base() {
	}
}

public class SaveData_EggBank : IBinarySerialization, ISyncObject {

    public SaveData_EggBank() {
    }

    public SaveData_EggBank(GGBinaryReader r) {
        Read(r);
    }

    public GGSyncObject Export() {
        SyncData_EggBank saveData = new SyncData_EggBank();

        // Only names are kept; Import rebuilds each egg as a new definition carrying just its
        // name.
        List<string> collectedEggs = GGEggBankManager.CollectedEggs.Select((GGEggBankItemDefinition d) => {
            return d.Name;
        }).ToList();
               
        GGSyncObject collectionsList = GGSyncUtils.SerializeList(collectedEggs);
        saveData.SetValue(SyncData_EggBank.Keys.CollectedEggs, collectionsList);

        return saveData;
    }

    public void Import(GGSyncObject syncData) {

        // Cleared first, so an import replaces the collection rather than merging into it, and an
        // empty or missing list leaves it empty.
        GGEggBankManager.CollectedEggs.Clear();

        List<string> collectionsList = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_EggBank.Keys.CollectedEggs);
        if (collectionsList.Count > 0) {
            GGEggBankManager.CollectedEggs.AddRange(collectionsList.Select((string n) => {
                var item = new GGEggBankItemDefinition();
                item.Name = n;
                return item;
            }));
        }
    }

    public void Write(GGBinaryWriter w) {
        // The count goes first so Read knows how many names follow.
        w.Write(GGEggBankManager.GetCollectedEggsCount());

        for (int i = 0; i < GGEggBankManager.GetCollectedEggsCount(); i++) {
            w.Write(GGEggBankManager.GetEggAt(i).Name);
        }
        
    }

    public void Read(GGBinaryReader r) {
        var collectedEggs = new List<string>();
        int eggsCount = r.Read<int>();
        for (int i = 0; i < eggsCount; i++) {
            collectedEggs.Add(r.Read<string>());
        }
        GGEggBankManager.LoadEggsFromSaveData(collectedEggs);
    }

    public static IBinarySerialization GetSaveDataObject() {
        return new SaveData_EggBank();
    }
}
