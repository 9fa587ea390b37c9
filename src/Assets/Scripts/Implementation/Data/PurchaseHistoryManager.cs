/*
 * Keeps a purchase counter per item name in one static map. Names never recorded read as 0,
 * IncPurchaseCount starts a new name at 1 and otherwise adds one, and SetPurchaseCount overwrites
 * the stored value outright.
 */
using System.Collections.Generic;

public static class PurchaseHistoryManager
{
    private static readonly UberDictionary<string, int> PurchaseHistory =
        new UberDictionary<string, int>("PurchaseHistory", "PurchaseHistoryManager.cs");

    public static int Count
    {
        get { return PurchaseHistory.Count; }
    }

    public static IEnumerable<string> GetPurchasedItemsNames()
    {
        return PurchaseHistory.Keys;
    }

    public static int GetPurchaseCount(string name)
    {
        if (PurchaseHistory.ContainsKey(name))
        {
            return PurchaseHistory[name];
        }

        return 0;
    }

    public static void SetPurchaseCount(string name, int count)
    {
        PurchaseHistory[name] = count;
    }

    public static void IncPurchaseCount(string name)
    {
        if (!PurchaseHistory.ContainsKey(name))
        {
            PurchaseHistory[name] = 1;
        }
        else
        {
            PurchaseHistory[name] += 1;
        }
    }
}
