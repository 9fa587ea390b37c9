using BrataRen.MergeDragons;

public class SyncData_Level : GGSyncObject
{
    public enum Keys
    {
        CurrentPoints = 0,
        Board = 1,
        DrawnObjects = 2,
        Camera = 3,
        Goals = 4,
        PlayTime = 5,
        EnemyDirector = 6,
        RewardsSavedToFile = 7,
        MapVersion = 8,
        LevelComplete = 9,
        TimeRemaining = 10,     // for timer saving on re-log
        NumTimePurchases = 11,     // record how many time purchases have been made on current level
        AssetMapVersion = 12,
    }

    /// <summary>
    /// Return true if this syncObj holds non-empty encoded level data.
    /// </summary>
    public static bool HasData(GGSyncObject levelObj)
    {
        if( levelObj.IsEmpty())
        {
            return false;
        }
        GGSyncObject encodedBytesObj;
        if (!levelObj.TryGetSyncObject<GGSyncObject>((int)SyncData_Level.Keys.DrawnObjects, out encodedBytesObj) )
        {
            return false;
        }

        if (encodedBytesObj.IsEmpty())
        {
            return false;
        }

        return true;
    }
}
