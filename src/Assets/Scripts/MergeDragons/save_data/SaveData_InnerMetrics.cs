/*
 * Keeps running purchase, ad and gem counters, three timestamps and a set of one-time flags. It
 * moves them either as a SyncData_InnerMetrics keyed object via Export and Import or as a
 * versioned binary record via Write and Read. The binary record grows by one block per format from
 * 1 to 8, and Read stops at the block the saved format reaches, so newer fields keep their
 * initializers on older saves. The most-recent-spend timestamp is in the binary record only when
 * NumPurchasesMade is above zero, so both Write and Read test that count, which comes earlier in
 * the stream, to stay aligned.
 */
using BrataRen.MergeDragons;

public class SyncData_InnerMetrics : GGSyncObject
{
    /// <summary>
    /// Key numbers are stored with the data and must stay fixed. They follow the order the keys
    /// were added, not the order Write emits fields.
    /// </summary>
    public enum Keys
    {
        GemsSpent = 0,              // int
        GemsPurchased = 1,          // int
        NumPurchasesMade = 2,       // int
        NumAdsWatched = 3,          // int
        MetricsOn = 4,              // bool

        /// <summary>
        /// These keys hold a nested sync object exported from the TimeStamp's save data, not a
        /// plain value.
        /// </summary>
        TimeStampFirstSession = 5,  // TimeStamp
        TimeStampMostRecentSpend = 6,   // TimeStamp
        TimeStampMostRecentAdDialog = 7, // TimeStamp

        HasEverFailedIapVerification = 8,  // bool  

        DollarsSpent = 9,                // int
        EventSentLevel20Complete = 10,   // bool
        EventSentLevel30Complete = 11,   // bool
        EventSentLevel10Complete = 12,   // bool
        EventSentLevel100Complete = 13,  // bool
        EventSentFirstPurchase = 14,     // bool
        EventSentDay30 = 15,             // bool
        EventSentDay7 = 16,              // bool

        DollarsSpentVerified = 17,       // int
        EventSentLevel1Complete = 18,    // bool
        EventSentLevel5Complete = 19,    // bool
        EventSentHomeUnlocked = 20,      // bool

        ChestOpenWithGem = 21,               // int
        EventSent5PlusChestsOpenedWithGem = 22,    // bool
        EventSent7PlusChestsOpenedWithGem = 23,    // bool

        EventSentLevel15Complete = 24,   // bool
        EventSentDragonPower30Reached = 25    // bool
    }

}


public class SaveData_InnerMetrics : IBinarySerialization, ISyncObject
{
    /// <summary>
    /// Read has one block for each format from 1 to 8. A new field needs this raised, a write at
    /// the end of Write and a new block at the end of Read.
    /// </summary>
    public const int Format = 8;
    /// <summary>
    /// Shared stem of the three file name properties further down.
    /// </summary>
    private const string k_saveFileName = "_InnerMetrics";
    public int GemsSpent = 0;
    public int GemsPurchased = 0;
    public int NumPurchasesMade = 0;
    public int NumAdsWatched = 0;
    public bool MetricsOn = true;
    /// <summary>
    /// Write calls Write on this field without a null check, so it must be non-null. Within this
    /// class it starts non-null and is only ever replaced by new instances.
    /// </summary>
    public TimeStamp TimeStamp_FirstSession = new TimeStamp();
    public TimeStamp TimeStamp_MostRecentSpend = null; // this does not get initialized.  When constructing,
                                                       // will only get set to some object if they have made a purchase
    public TimeStamp TimeStamp_MostRecentAdDialog = new TimeStamp();

    /// <summary>
    /// From here down, fields are declared in the exact order Write emits them, grouped by the
    /// format that added them: 3, 4, 5, 6, 7, then 8.
    /// </summary>
    public int DollarsSpent = 0;
    public bool HasEverFailedIapVerification = false;
    public bool eventSentLevel10Complete = false;
    public bool eventSentLevel20Complete = false;
    public bool eventSentLevel30Complete = false;
    public bool eventSentLevel100Complete = false;
    public bool eventSentFirstPurchase = false;
    public bool eventSentDay30 = false;
    public bool eventSentDay7 = false;
    public int DollarsSpentVerified = 0;
    public bool eventSentLevel1Complete = false;
    public bool eventSentLevel5Complete = false;
    public bool eventSentHomeUnlocked = false;
    public int chestOpenWithGem = 0;
    public bool eventSent5PlusChestsOpenedWithGem = false;
    public bool eventSent7PlusChestsOpenedWithGem = false;
    public bool eventSentLevel15Complete = false;
    public bool eventSentDragonPower30Reached = false;
    

    #region constructors
    public SaveData_InnerMetrics()
    {
    }

    public SaveData_InnerMetrics(GGBinaryReader r)
    {
        Read(r);
    }
    #endregion

    #region ISyncObject

    public GGSyncObject Export()
    {
        SyncData_InnerMetrics save = new SyncData_InnerMetrics();
        save.SetValue(SyncData_InnerMetrics.Keys.GemsSpent, GemsSpent);
        save.SetValue(SyncData_InnerMetrics.Keys.GemsPurchased, GemsPurchased);
        save.SetValue(SyncData_InnerMetrics.Keys.NumPurchasesMade, NumPurchasesMade);
        save.SetValue(SyncData_InnerMetrics.Keys.NumAdsWatched, NumAdsWatched);
        save.SetValue(SyncData_InnerMetrics.Keys.MetricsOn, MetricsOn);

        // A null timestamp is left out of the export entirely. Import keeps the current value for
        // any missing key, so a never-set spend timestamp stays null after a round trip.
        if (TimeStamp_FirstSession != null)
        {
            save.SetValue(SyncData_InnerMetrics.Keys.TimeStampFirstSession, TimeStamp_FirstSession.GetSaveDataObject().Export());
        }

        if (TimeStamp_MostRecentSpend != null)
        {
            save.SetValue(SyncData_InnerMetrics.Keys.TimeStampMostRecentSpend, TimeStamp_MostRecentSpend.GetSaveDataObject().Export());
        }
        
        if (TimeStamp_MostRecentAdDialog != null)
        {
            save.SetValue(SyncData_InnerMetrics.Keys.TimeStampMostRecentAdDialog, TimeStamp_MostRecentAdDialog.GetSaveDataObject().Export());
        }

        save.SetValue(SyncData_InnerMetrics.Keys.HasEverFailedIapVerification, HasEverFailedIapVerification);
        save.SetValue(SyncData_InnerMetrics.Keys.DollarsSpent, DollarsSpent);

        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel10Complete, eventSentLevel10Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel15Complete, eventSentLevel15Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel20Complete, eventSentLevel20Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel30Complete, eventSentLevel30Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel100Complete, eventSentLevel100Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentFirstPurchase, eventSentFirstPurchase);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentDay30, eventSentDay30);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentDay7, eventSentDay7);
        save.SetValue(SyncData_InnerMetrics.Keys.DollarsSpentVerified, DollarsSpentVerified);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel1Complete, eventSentLevel1Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentLevel5Complete, eventSentLevel5Complete);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentHomeUnlocked, eventSentHomeUnlocked);
        save.SetValue(SyncData_InnerMetrics.Keys.ChestOpenWithGem, chestOpenWithGem);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSent5PlusChestsOpenedWithGem, eventSent5PlusChestsOpenedWithGem);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSent7PlusChestsOpenedWithGem, eventSent7PlusChestsOpenedWithGem);
        save.SetValue(SyncData_InnerMetrics.Keys.EventSentDragonPower30Reached, eventSentDragonPower30Reached);


        return save;
    }


    public void Import(GGSyncObject syncData)
    {
        GemsSpent = syncData.GetInt(SyncData_InnerMetrics.Keys.GemsSpent);
        GemsPurchased = syncData.GetInt(SyncData_InnerMetrics.Keys.GemsPurchased);
        NumPurchasesMade = syncData.GetInt(SyncData_InnerMetrics.Keys.NumPurchasesMade);
        NumAdsWatched = syncData.GetInt(SyncData_InnerMetrics.Keys.NumAdsWatched);
        MetricsOn = syncData.GetBool(SyncData_InnerMetrics.Keys.MetricsOn);

        SyncData_TimeStamp timeStampFirstSession;
        // Each timestamp is replaced only when TryGetSyncObject finds it; otherwise the field
        // keeps its current value.
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Keys.TimeStampFirstSession, out timeStampFirstSession))
        {
            TimeStamp_FirstSession = new TimeStamp(new SaveData_TimeStamp(timeStampFirstSession));
        }

        SyncData_TimeStamp timeStampMostRecentSpend;
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Keys.TimeStampMostRecentSpend, out timeStampMostRecentSpend))
        {
            TimeStamp_MostRecentSpend = new TimeStamp(new SaveData_TimeStamp(timeStampMostRecentSpend));
        }

        SyncData_TimeStamp timeStampMostRecentAdDialog;
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Keys.TimeStampMostRecentAdDialog, out timeStampMostRecentAdDialog))
        {
            TimeStamp_MostRecentAdDialog = new TimeStamp(new SaveData_TimeStamp(timeStampMostRecentAdDialog));
        }

        HasEverFailedIapVerification = syncData.GetBool(SyncData_InnerMetrics.Keys.HasEverFailedIapVerification);
        DollarsSpent = syncData.GetInt(SyncData_InnerMetrics.Keys.DollarsSpent);
        eventSentLevel10Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel10Complete);
        eventSentLevel15Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel15Complete);
        eventSentLevel20Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel20Complete);
        eventSentLevel30Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel30Complete);
        eventSentLevel100Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel100Complete);
        eventSentFirstPurchase = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentFirstPurchase);
        eventSentDay30 = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentDay30);
        eventSentDay7 = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentDay7);
        DollarsSpentVerified = syncData.GetInt(SyncData_InnerMetrics.Keys.DollarsSpentVerified);
        eventSentLevel1Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel1Complete);
        eventSentLevel5Complete = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentLevel5Complete);
        eventSentHomeUnlocked = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentHomeUnlocked);
        chestOpenWithGem = syncData.GetInt(SyncData_InnerMetrics.Keys.ChestOpenWithGem);
        eventSent5PlusChestsOpenedWithGem = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSent5PlusChestsOpenedWithGem);
        eventSent7PlusChestsOpenedWithGem = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSent7PlusChestsOpenedWithGem);
        eventSentDragonPower30Reached = syncData.GetBool(SyncData_InnerMetrics.Keys.EventSentDragonPower30Reached);
    }

    #endregion

    #region IBinarySerialization

    /// <summary>
    /// These give _InnerMetrics.txt, _InnerMetrics_TEMP.txt and _InnerMetrics_BACKUP.txt.
    /// </summary>
    public static string SaveFileName { get { return k_saveFileName + ".txt"; } }
    public static string TempSaveFileName { get { return k_saveFileName + "_TEMP" + ".txt"; } }
    public static string BackupSaveFileName { get { return k_saveFileName + "_BACKUP" + ".txt"; } }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(GemsSpent);
        w.Write(GemsPurchased);
        w.Write(NumPurchasesMade);
        w.Write(NumAdsWatched);
        w.Write(MetricsOn);
        TimeStamp_FirstSession.Write(w);
        // The spend timestamp is written only when purchases exist, matching Read, which reads
        // NumPurchasesMade first and applies the same test. A null timestamp here is logged and
        // replaced so the reader still finds one. For example, NumPurchasesMade = 2 with no
        // timestamp writes a freshly created one.
        if (NumPurchasesMade > 0)
        {
            if (TimeStamp_MostRecentSpend == null)
            {
                GuiManager.ErrorMessage("NumPurchasesMade is " + NumPurchasesMade + ", but TimeStamp_MostRecentSpend is null. Setting to default value of now.");
                TimeStamp_MostRecentSpend = new TimeStamp();
            }

            TimeStamp_MostRecentSpend.Write(w);
        }
        // Always written, though Read takes it only from format 2 on.
        TimeStamp_MostRecentAdDialog.Write(w);
        w.Write(DollarsSpent);
        w.Write(HasEverFailedIapVerification);
        w.Write(eventSentLevel10Complete);
        w.Write(eventSentLevel20Complete);
        w.Write(eventSentLevel30Complete);
        w.Write(eventSentLevel100Complete);
        w.Write(eventSentFirstPurchase);
        w.Write(eventSentDay30);
        w.Write(eventSentDay7);
        w.Write(DollarsSpentVerified);
        w.Write(eventSentLevel1Complete);
        w.Write(eventSentLevel5Complete);
        w.Write(eventSentHomeUnlocked);
        w.Write(chestOpenWithGem);
        w.Write(eventSent5PlusChestsOpenedWithGem);
        w.Write(eventSent7PlusChestsOpenedWithGem);
        w.Write(eventSentLevel15Complete);
        w.Write(eventSentDragonPower30Reached);
    }


    public void Read(GGBinaryReader r)
    {
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            GemsSpent = r.Read<int>();
            GemsPurchased = r.Read<int>();
            NumPurchasesMade = r.Read<int>();
            NumAdsWatched = r.Read<int>();
            MetricsOn = r.Read<bool>();
            // Each timestamp is rebuilt from the reader at the same position where TimeStamp.Write
            // put it.
            TimeStamp_FirstSession = new TimeStamp(r);
            // NumPurchasesMade was just read, so this test sees the same count Write used. With 0,
            // no timestamp bytes follow and the field keeps its prior value.
            if (NumPurchasesMade > 0)
            {
                TimeStamp_MostRecentSpend = new TimeStamp(r);
            }
        }

        if (formatRead >= 2)
        {
            TimeStamp_MostRecentAdDialog = new TimeStamp(r);
        }

        if (formatRead >= 3)
        {
            DollarsSpent = r.Read<int>();
            HasEverFailedIapVerification = r.Read<bool>();
        }

        if (formatRead >= 4)
        {
            eventSentLevel10Complete = r.Read<bool>();
            eventSentLevel20Complete = r.Read<bool>();
            eventSentLevel30Complete = r.Read<bool>();
            eventSentLevel100Complete = r.Read<bool>();
            eventSentFirstPurchase = r.Read<bool>();
            eventSentDay30 = r.Read<bool>();
            eventSentDay7 = r.Read<bool>();
        }

        if (formatRead >= 5)
        {
            DollarsSpentVerified = r.Read<int>();
            // Backfills saves that have spending but no verified total. Integer division halves
            // it, so DollarsSpent = 25 gives 12. With DollarsSpent = 1 the result is 0, and the
            // check fires again on the next load.
            if (DollarsSpentVerified == 0 && DollarsSpent > 0)
            {
                DollarsSpentVerified = DollarsSpent / 2;
            }
        }

        if (formatRead >= 6)
        {
            eventSentLevel1Complete = r.Read<bool>();
            eventSentLevel5Complete = r.Read<bool>();
            eventSentHomeUnlocked = r.Read<bool>();
        }

        if (formatRead >= 7)
        {
            chestOpenWithGem = r.Read<int>();
            eventSent5PlusChestsOpenedWithGem = r.Read<bool>();
            eventSent7PlusChestsOpenedWithGem = r.Read<bool>();
        }

        // Format 8 fields were appended last in Write, after the format 7 chest counters, even
        // though their keys sit beside the other level flags in Export.
        if (formatRead >= 8)
        {
            eventSentLevel15Complete = r.Read<bool>();
            eventSentDragonPower30Reached = r.Read<bool>();
        }
    }
    #endregion
}
