using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;

// how many times each item was bought (PurchaseHistoryManager)
public class SaveData_PurchaseHistory : IBinarySerialization, ISyncObject
{
    public const int Format = 1;

    public static IBinarySerialization GetSaveDataObject()
    {
        return new SaveData_PurchaseHistory();
    }

    public GGSyncObject Export()
    {
        var save = new GGSyncObject();
        foreach (string name in PurchaseHistoryManager.GetPurchasedItemsNames())
        {
            save.SetValue(name, PurchaseHistoryManager.GetPurchaseCount(name));
        }
        return save;
    }

    public void Import(GGSyncObject syncData)
    {
        foreach (string name in syncData.GetKeys())
        {
            PurchaseHistoryManager.SetPurchaseCount(name, syncData.GetInt(name));
        }
    }

    public void Write(GGBinaryWriter w)
    {
        List<string> names = PurchaseHistoryManager.GetPurchasedItemsNames().ToList();
        w.Write(Format);
        w.Write(names.Count);
        foreach (string name in names)
        {
            w.Write(name);
            w.Write(PurchaseHistoryManager.GetPurchaseCount(name));
        }
    }

    public void Read(GGBinaryReader r)
    {
        int formatRead = r.Read<int>();
        if (formatRead >= 1)
        {
            int count = r.Read<int>();
            for (int i = 0; i < count; ++i)
            {
                string name = r.Read<string>();
                PurchaseHistoryManager.SetPurchaseCount(name, r.Read<int>());
            }
        }
    }
}
