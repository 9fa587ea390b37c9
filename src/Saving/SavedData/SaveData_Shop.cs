/*
 * Records the player's shop state and moves it along two paths. The state is mostly string-ID
 * lists and purchase flags, plus an optional daily pass, timed shop entries and limited-purchase
 * items. Export and Import map each field to an integer key from SyncData_Shop.Keys. Write and
 * Read emit and consume a binary stream in one fixed field order, headed by a format number that
 * lets Read skip fields newer than the stored data and leave them at their defaults. The two
 * nested record types at the end follow the same pattern and write their own format header, so
 * each can gain fields independently of the shop record.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SyncData_Shop : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_Shop () : base() {}

  /// <summary>
  /// Each key's integer is its position in this enum, and that integer is what Export and Import
  /// store, so adding keys only at the end keeps earlier stored keys pointing at the same fields.
  /// </summary>
  public enum Keys {
    UnlocksActivatedByPlayer,
    HardCoinIDsPurchased,
    DailyPass,
    DidPurchasePremiumLand,
    DidPurchaseStarterPack,
    EventTimedOffersPurchased,
    PurchasedTimedBundleChests,
    PurchasedProgressionDupes,
    SmartTimedShopEntries,
    DidPurchasePremiumLand2,
    DidPurchasePremiumLand3,
    ShopLimitedItems
  }
}

public class SaveData_Shop : BrataRen.MergeDragons.ISyncObject {

  public const int Format = 11;

  /// <summary>
  /// These two lists have no initializer, so they are null until Read or Import assigns them; Write
  /// reads their Count without a null check, so it needs them set first.
  /// </summary>
  public List<String> UnlocksActivatedByPlayer;
  public List<String> HardCoinIDsPurchased;
  /// <summary>
  /// The remaining lists start empty from their initializers, and Read adds into them without
  /// recreating them (only EventTimedOffersPurchased and HardCoinIDsPurchased are replaced), so
  /// reading twice into one instance appends to the others.
  /// </summary>
  public List<String> EventTimedOffersPurchased = new List<String>();
  public List<String> PurchasedTimedBundleChests = new List<String>();
  public List<String> PurchasedProgressionDupes = new List<String>();
  public List<BrataRen.MergeDragons.Saving.SaveData_TimedShopEntry> SmartTimedShopEntries = 
    new List<BrataRen.MergeDragons.Saving.SaveData_TimedShopEntry>();
  public List<BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem> ShopLimitedItems = 
    new List<BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem>();

  /// <summary>
  /// Null means no daily pass: Export omits its key and Write stores a false presence flag.
  /// </summary>
  public SaveData_DailyPass m_dailyPass;
  public Boolean DidPurchasePremiumLand, DidPurchaseStarterPack, DidPurchasePremiumLand2, DidPurchasePremiumLand3;

  public SaveData_Shop() {}

  public SaveData_Shop(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_Shop(SyncData_Shop data) {
    Import(data);
  }
  
  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new SyncData_Shop();
    // A null list is left out of the sync object entirely; Import turns a missing key back into an
    // empty list, so null does not survive a round trip.
    if(UnlocksActivatedByPlayer != null) {
      data.SetValue((int)SyncData_Shop.Keys.UnlocksActivatedByPlayer, UnlocksActivatedByPlayer.SerializeList());
    }
    if(HardCoinIDsPurchased != null) {
      data.SetValue((int)SyncData_Shop.Keys.HardCoinIDsPurchased, HardCoinIDsPurchased.SerializeList());
    }
    if(m_dailyPass != null) {
      data.SetValue((int)SyncData_Shop.Keys.DailyPass, m_dailyPass.Export());    
    }
    data.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand, DidPurchasePremiumLand);
    data.SetValue((int)SyncData_Shop.Keys.DidPurchaseStarterPack, DidPurchaseStarterPack);
    if(EventTimedOffersPurchased != null) {
      data.SetValue((int)SyncData_Shop.Keys.EventTimedOffersPurchased, EventTimedOffersPurchased.SerializeList());
    }
    if(PurchasedTimedBundleChests != null) {
      data.SetValue((int)SyncData_Shop.Keys.PurchasedTimedBundleChests, PurchasedTimedBundleChests.SerializeList());
    }
    if(PurchasedProgressionDupes != null) {
      data.SetValue((int)SyncData_Shop.Keys.PurchasedProgressionDupes, PurchasedProgressionDupes.SerializeList());
    }
    // Timed entries go into a nested sync object keyed by each entry's m_timedShopId string rather
    // than by position, and a null or empty list writes no key at all; entries sharing an ID use
    // the same key.
    if(SmartTimedShopEntries != null && SmartTimedShopEntries.Count > 0) {
      var dict = new BrataRen.MergeDragons.GGSyncObject();
      foreach(var e in SmartTimedShopEntries) {
        dict.SetValue(e.m_timedShopId, e.Export());
      }
      data.SetValue((int)SyncData_Shop.Keys.SmartTimedShopEntries, dict);
    }
    data.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand2, DidPurchasePremiumLand2);
    data.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand3, DidPurchasePremiumLand3);
    // Limited items are nested the same way, keyed by each item's m_prefabId.
    if(ShopLimitedItems != null && ShopLimitedItems.Count > 0) {
      var dict = new BrataRen.MergeDragons.GGSyncObject();
      foreach(var e in ShopLimitedItems) {
        dict.SetValue(e.m_prefabId, e.Export());
      }
      data.SetValue((int)SyncData_Shop.Keys.ShopLimitedItems, dict);
    }
    return data;
  }
  
  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    // The ?? fallback gives an empty list whenever TryDeserializeList returns null, so every
    // string list is non-null after Import.
    UnlocksActivatedByPlayer = 
      syncData.TryDeserializeList<String>((int)SyncData_Shop.Keys.UnlocksActivatedByPlayer) ?? new List<String>();
    HardCoinIDsPurchased = 
      syncData.TryDeserializeList<String>((int)SyncData_Shop.Keys.HardCoinIDsPurchased) ?? new List<String>();
    {
      SyncData_DailyPass d;
      // m_dailyPass is assigned only when the key is present, so a missing daily pass keeps
      // whatever the instance already held (null for a new one).
      if(syncData.TryGetSyncObject<SyncData_DailyPass>((int)SyncData_Shop.Keys.DailyPass, out d)) {
        m_dailyPass = new SaveData_DailyPass(d);
      }
    }
    DidPurchasePremiumLand = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand);
    DidPurchaseStarterPack = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchaseStarterPack);
    EventTimedOffersPurchased = 
      syncData.TryDeserializeList<String>((int)SyncData_Shop.Keys.EventTimedOffersPurchased) ?? new List<String>();
    PurchasedTimedBundleChests = 
      syncData.TryDeserializeList<String>((int)SyncData_Shop.Keys.PurchasedTimedBundleChests) ?? new List<String>();
    PurchasedProgressionDupes = 
      syncData.TryDeserializeList<String>((int)SyncData_Shop.Keys.PurchasedProgressionDupes) ?? new List<String>();
    // Both keyed collections are replaced by fresh lists and refilled from the nested object's
    // values; the string keys are not read back, because each entry's own Import restores its ID.
    SmartTimedShopEntries = new List<BrataRen.MergeDragons.Saving.SaveData_TimedShopEntry>();
    {
      BrataRen.MergeDragons.GGSyncObject dict;
      if(syncData.TryGetSyncObject<BrataRen.MergeDragons.GGSyncObject>(
        (int)SyncData_Shop.Keys.SmartTimedShopEntries, out dict)) {
        var list = dict.GetUnorderedList<BrataRen.MergeDragons.Saving.SyncData_TimedShopEntry>();
        foreach(var e in list) {
          SmartTimedShopEntries.Add(new BrataRen.MergeDragons.Saving.SaveData_TimedShopEntry(e));
        }
      }
    }
    DidPurchasePremiumLand2 = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand2);
    DidPurchasePremiumLand3 = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand3);
    ShopLimitedItems = new List<BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem>();
    {
      BrataRen.MergeDragons.GGSyncObject dict;
      if(syncData.TryGetSyncObject<BrataRen.MergeDragons.GGSyncObject>(
        (int)SyncData_Shop.Keys.ShopLimitedItems, out dict)) {
        var list = dict.GetUnorderedList<BrataRen.MergeDragons.Saving.SyncData_ShopLimitedItem>();
        foreach(var e in list) {
          ShopLimitedItems.Add(new BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem(e));
        }
      }
    }
  }
  
  /// <summary>
  /// The field order here must match Read exactly. Each list is a count followed by its items, and
  /// each nested entry writes its own format header before its fields. A new field belongs at the
  /// end with Format raised and a matching guarded block added at the end of Read.
  /// </summary>
  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(UnlocksActivatedByPlayer.Count);
    foreach(var i in UnlocksActivatedByPlayer) {
      w.Write(i);
    }
    w.Write(HardCoinIDsPurchased.Count);
    foreach(var i in HardCoinIDsPurchased) {
      w.Write(i);
    }
    {
      // A presence flag precedes the daily pass so Read knows whether a nested record follows.
      var hasDailyPass = (m_dailyPass != null);
      w.Write(hasDailyPass);
      if(hasDailyPass) {
        m_dailyPass.Write(w);
      }
    }
    w.Write(DidPurchasePremiumLand);
    w.Write(DidPurchaseStarterPack);
    w.Write(EventTimedOffersPurchased.Count);
    foreach(var i in EventTimedOffersPurchased) {
      w.Write(i);
    }
    w.Write(PurchasedTimedBundleChests.Count);
    foreach(var i in PurchasedTimedBundleChests) {
      w.Write(i);
    }
    w.Write(PurchasedProgressionDupes.Count);
    foreach(var i in PurchasedProgressionDupes) {
      w.Write(i);
    }
    w.Write(SmartTimedShopEntries.Count);
    foreach(var i in SmartTimedShopEntries) {
      i.Write(w);
    }
    w.Write(DidPurchasePremiumLand2);
    w.Write(DidPurchasePremiumLand3);
    w.Write(ShopLimitedItems.Count);
    foreach(var i in ShopLimitedItems) {
      i.Write(w);
    }
  }
  
  /// <summary>
  /// Each block reads only what a stream of at least that format contains, in the order Write emits
  /// it. Example: format-5 data yields the unlock list, hard coin IDs, optional daily pass and both
  /// purchase flags; reading stops there, and the later lists stay empty and the later flags false.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    // For format below 1 the unlock list is not created and keeps its previous value.
    if(format >= 1) {
      UnlocksActivatedByPlayer = new List<String>();
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        var item = r.Read<String>();
        UnlocksActivatedByPlayer.Add(item);
      }
    }
    HardCoinIDsPurchased = new List<String>();
    if(format >= 2) {
      String aItem;
      int aCount = r.Read<int>();
      for(int i = 0; i < aCount; ++i) {
        aItem = r.Read<String>();
        HardCoinIDsPurchased.Add(aItem);
      }
    }
    if(format >= 3) {
      bool hasDailyPass = r.Read<bool>();
      if(hasDailyPass) {
        m_dailyPass = new SaveData_DailyPass(r);
      }
    }
    if(format >= 4) {
      DidPurchasePremiumLand = r.Read<bool>();
    }
    if(format >= 5) {
      DidPurchaseStarterPack = r.Read<bool>();
    }
    EventTimedOffersPurchased = new List<String>();
    if(format >= 6) {
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        String item = r.Read<String>();
        EventTimedOffersPurchased.Add(item);
      }
    }
    if(format >= 7) {
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        String item = r.Read<String>();
        PurchasedTimedBundleChests.Add(item);
      }
    }
    if(format >= 8) {
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        String item = r.Read<String>();
        PurchasedProgressionDupes.Add(item);
      }
    }
    if(format >= 9) {
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        SmartTimedShopEntries.Add(new BrataRen.MergeDragons.Saving.SaveData_TimedShopEntry(r));
      }
    }
    if(format >= 10) {
      DidPurchasePremiumLand2 = r.Read<bool>();
      DidPurchasePremiumLand3 = r.Read<bool>();
    }
    // Compares with Format (currently 11) rather than a literal, so raising Format also raises the
    // version this block requires.
    if(format >= Format) {
      int count = r.Read<int>();
      for(int i = 0; i < count; ++i) {
        ShopLimitedItems.Add(new BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem(r));
      }
    }
  }

}

namespace BrataRen.MergeDragons.Saving {
/// <summary>
/// Key numbers for one limited item inside the shop's nested sync object.
/// </summary>
public class SyncData_ShopLimitedItem : GGSyncObject {
  public SyncData_ShopLimitedItem () : base() {}

  public enum Keys {
    PrefabId,
    TotalPurchased
  }
}

/// <summary>
/// Purchase count for one prefab; the shop exports these keyed by m_prefabId.
/// </summary>
public class SaveData_ShopLimitedItem : ISyncObject {

  public const int Format = 1;

  public String m_prefabId;
  public int m_totalPurchased;

  public SaveData_ShopLimitedItem() {}

  public SaveData_ShopLimitedItem(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_ShopLimitedItem(SyncData_ShopLimitedItem data) {
    Import(data);
  }

  public GGSyncObject Export() {
    var data = new SyncData_ShopLimitedItem();
    data.SetValue((int)SyncData_ShopLimitedItem.Keys.PrefabId, m_prefabId);
    data.SetValue((int)SyncData_ShopLimitedItem.Keys.TotalPurchased, m_totalPurchased);
    return data;
  }

  public void Import(GGSyncObject syncData) {
    m_prefabId = syncData.GetString((int)SyncData_ShopLimitedItem.Keys.PrefabId);
    m_totalPurchased = syncData.GetInt((int)SyncData_ShopLimitedItem.Keys.TotalPurchased);
  }
  
  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_prefabId);
    w.Write(m_totalPurchased);
  }

  /// <summary>
  /// Format below 1 reads nothing and leaves both fields as they were, with no error reported.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    if(format >= 1) {
      m_prefabId = r.Read<String>();
      m_totalPurchased = r.Read<int>();
    }
  }
}

public class SyncData_TimedShopEntry : GGSyncObject {
  public SyncData_TimedShopEntry () : base() {}

  public enum Keys {
    TimedShopId,
    PrefabId,
    SaleLimit,
    TimesPurchased
  }
}

/// <summary>
/// One timed shop entry with its shop ID, prefab, sale limit and times bought; the shop exports
/// these keyed by m_timedShopId.
/// </summary>
public class SaveData_TimedShopEntry : ISyncObject {

  public const int Format = 1;

  public String m_timedShopId;
  public String m_prefabId;
  public int m_saleLimit;
  public int m_timesPurchased;

  public SaveData_TimedShopEntry() {}

  public SaveData_TimedShopEntry(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_TimedShopEntry(SyncData_TimedShopEntry data) {
    Import(data);
  }

  public GGSyncObject Export() {
    var data = new SyncData_TimedShopEntry();
    data.SetValue((int)SyncData_TimedShopEntry.Keys.TimedShopId, m_timedShopId);
    data.SetValue((int)SyncData_TimedShopEntry.Keys.PrefabId, m_prefabId);
    data.SetValue((int)SyncData_TimedShopEntry.Keys.SaleLimit, m_saleLimit);
    data.SetValue((int)SyncData_TimedShopEntry.Keys.TimesPurchased, m_timesPurchased);
    return data;
  }

  public void Import(GGSyncObject syncData) {
    m_timedShopId = syncData.GetString((int)SyncData_TimedShopEntry.Keys.TimedShopId);
    m_prefabId = syncData.GetString((int)SyncData_TimedShopEntry.Keys.PrefabId);
    m_saleLimit = syncData.GetInt((int)SyncData_TimedShopEntry.Keys.SaleLimit);
    m_timesPurchased = syncData.GetInt((int)SyncData_TimedShopEntry.Keys.TimesPurchased);
  }

  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_timedShopId);
    w.Write(m_prefabId);
    w.Write(m_saleLimit);
    w.Write(m_timesPurchased);
  }

  /// <summary>
  /// As with the limited item, format below 1 silently leaves every field unchanged.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    if(format >= 1) {
      m_timedShopId = r.Read<String>();
      m_prefabId = r.Read<String>();
      m_saleLimit = r.Read<int>();
      m_timesPurchased = r.Read<int>();
    }
  }
}
}
