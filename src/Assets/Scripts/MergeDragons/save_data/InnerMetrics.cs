// The player's lifetime figures (spending, purchases, first session, analytics events already sent), kept in SaveData_InnerMetrics.
public static class InnerMetrics
{
    private static SaveData_InnerMetrics s_data;

    public static void Init(SaveData_InnerMetrics data)
    {
        s_data = data ?? new SaveData_InnerMetrics();
    }

    public static SaveData_InnerMetrics GetSaveDataObject()
    {
        return s_data;
    }

    private static ulong? Seconds(TimeStamp stamp)
    {
        return (stamp == null) ? (ulong?)null : (ulong)stamp;
    }

    private static SaveData_InnerMetrics Data
    {
        get
        {
            if (s_data == null)
                Init(null);
            return s_data;
        }
    }

    public static bool MetricsOn { get { return Data.MetricsOn; } set { Data.MetricsOn = value; } }
    public static int GemsSpent { get { return Data.GemsSpent; } set { Data.GemsSpent = value; } }
    public static int GemsPurchased { get { return Data.GemsPurchased; } set { Data.GemsPurchased = value; } }
    public static int NumPurchasesMade { get { return Data.NumPurchasesMade; } set { Data.NumPurchasesMade = value; } }
    public static int DollarsSpentVerified { get { return Data.DollarsSpentVerified; } set { Data.DollarsSpentVerified = value; } }
    public static bool HasEverFailedIapVerification { get { return Data.HasEverFailedIapVerification; } set { Data.HasEverFailedIapVerification = value; } }
    public static int ChestOpenWithGem { get { return Data.chestOpenWithGem; } set { Data.chestOpenWithGem = value; } }

    public static ulong? FirstSession { get { return Seconds(Data.TimeStamp_FirstSession); } }
    public static ulong? MostRecentSpend { get { return Seconds(Data.TimeStamp_MostRecentSpend); } }
    public static ulong MostRecentAdDialog
    {
        get { return (ulong)Data.TimeStamp_MostRecentAdDialog; }
        set { Data.TimeStamp_MostRecentAdDialog = new TimeStamp((int)((long)value - (long)TimeStamp.Current)); }
    }

    public static bool eventSentDay7 { get { return Data.eventSentDay7; } set { Data.eventSentDay7 = value; } }
    public static bool eventSentDay30 { get { return Data.eventSentDay30; } set { Data.eventSentDay30 = value; } }
    public static bool eventSentFirstPurchase { get { return Data.eventSentFirstPurchase; } set { Data.eventSentFirstPurchase = value; } }
    public static bool eventSentHomeUnlocked { get { return Data.eventSentHomeUnlocked; } set { Data.eventSentHomeUnlocked = value; } }
    public static bool eventSentLevel1Complete { get { return Data.eventSentLevel1Complete; } set { Data.eventSentLevel1Complete = value; } }
    public static bool eventSentLevel5Complete { get { return Data.eventSentLevel5Complete; } set { Data.eventSentLevel5Complete = value; } }
    public static bool eventSentLevel10Complete { get { return Data.eventSentLevel10Complete; } set { Data.eventSentLevel10Complete = value; } }
    public static bool eventSentLevel15Complete { get { return Data.eventSentLevel15Complete; } set { Data.eventSentLevel15Complete = value; } }
    public static bool eventSentLevel20Complete { get { return Data.eventSentLevel20Complete; } set { Data.eventSentLevel20Complete = value; } }
    public static bool eventSentLevel30Complete { get { return Data.eventSentLevel30Complete; } set { Data.eventSentLevel30Complete = value; } }
    public static bool eventSentLevel100Complete { get { return Data.eventSentLevel100Complete; } set { Data.eventSentLevel100Complete = value; } }
    public static bool eventSentDragonPower30Reached { get { return Data.eventSentDragonPower30Reached; } set { Data.eventSentDragonPower30Reached = value; } }
    public static bool EventSent5PlusChestsOpenedWithGem { get { return Data.eventSent5PlusChestsOpenedWithGem; } set { Data.eventSent5PlusChestsOpenedWithGem = value; } }
    public static bool EventSent7PlusChestsOpenedWithGem { get { return Data.eventSent7PlusChestsOpenedWithGem; } set { Data.eventSent7PlusChestsOpenedWithGem = value; } }
}
