/*
 * Holds a daily gem pass: gems per day, day counts and three timestamps. Export writes the
 * timestamps as tick strings and adds a key -1 holding the format number; Import converts the
 * times to UTC when that key is missing. Binary Read goes through TryRead, and any exception there
 * resets the object to defaults via FailedRead instead of propagating.
 */
using BrataRen.MergeDragons;

using System;

// sync data

public class SyncData_DailyPass : GGSyncObject
{
    public enum Keys
    {
        GemsPerDay,
        TotalDaysStartedWith,
        DaysCollected,
        DaysLeftToCollect,
        CreationTime,
        LastCollectedTime,
        LastUpdatedTime
    }
}

// save data
public class SaveData_DailyPass : ISyncObject
{
    public const int Format = 2;

    public int GemsPerDay;
    public int TotalDaysStartedWith;
    public int DaysCollected;
    public int DaysLeftToCollect;
    public DateTime CreationTime;
    public DateTime LastCollectedTime;
    public DateTime LastUpdatedTime;

    public SaveData_DailyPass() { }

    public SaveData_DailyPass(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_DailyPass(SyncData_DailyPass data)
    {
        Import(data);
    }

	public GGSyncObject Export()
    {
        SyncData_DailyPass ret = new SyncData_DailyPass();
        // Key -1 lies outside the Keys enum; only its presence matters, checked by HasKey(-1) in
        // Import.
        ret.SetValue(-1, Format); // ignored savedata
        ret.SetValue(SyncData_DailyPass.Keys.GemsPerDay, GemsPerDay);
        ret.SetValue(SyncData_DailyPass.Keys.TotalDaysStartedWith, TotalDaysStartedWith);
        ret.SetValue(SyncData_DailyPass.Keys.DaysCollected, DaysCollected);
        ret.SetValue(SyncData_DailyPass.Keys.DaysLeftToCollect, DaysLeftToCollect);
        // Ticks are the DateTime's 100-nanosecond count; they go out as text and Import reads them
        // back with GetLong.
        ret.SetValue(SyncData_DailyPass.Keys.CreationTime, CreationTime.Ticks.ToString());
        ret.SetValue(SyncData_DailyPass.Keys.LastCollectedTime, LastCollectedTime.Ticks.ToString());
        ret.SetValue(SyncData_DailyPass.Keys.LastUpdatedTime, LastUpdatedTime.Ticks.ToString());
        return ret;
    }

    public void Import(GGSyncObject syncData)
	{
        GemsPerDay = syncData.GetInt(SyncData_DailyPass.Keys.GemsPerDay);
        TotalDaysStartedWith = syncData.GetInt(SyncData_DailyPass.Keys.TotalDaysStartedWith);
        DaysCollected = syncData.GetInt(SyncData_DailyPass.Keys.DaysCollected);
        DaysLeftToCollect = syncData.GetInt(SyncData_DailyPass.Keys.DaysLeftToCollect);
        CreationTime = new DateTime(syncData.GetLong(SyncData_DailyPass.Keys.CreationTime));
        LastCollectedTime = new DateTime(syncData.GetLong(SyncData_DailyPass.Keys.LastCollectedTime));
        LastUpdatedTime = new DateTime(syncData.GetLong(SyncData_DailyPass.Keys.LastUpdatedTime));

        var isLocal = syncData.HasKey(-1);
        if (!isLocal)
        {
            // A DateTime built from raw ticks has Kind Unspecified, which ToUniversalTime treats
            // as local time, so each value is shifted by the device's UTC offset.
            CreationTime = CreationTime.ToUniversalTime();
            LastUpdatedTime = LastUpdatedTime.ToUniversalTime();
            LastCollectedTime = LastCollectedTime.ToUniversalTime();
        }
    }

	public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(GemsPerDay);
        w.Write(TotalDaysStartedWith);
		w.Write(DaysCollected);
		w.Write(DaysLeftToCollect);
		w.Write(CreationTime.Ticks);
		w.Write(LastCollectedTime.Ticks);
		w.Write(LastUpdatedTime.Ticks);
    }

    public void Read(GGBinaryReader r)
    {
        try
        {
            TryRead(r);
        }
        catch (Exception e)
        {
            GuiManager.ErrorMessage(e, "Failed to load Daily Pass data. Filling with defaults.");
            FailedRead();
        }
    }

    private void TryRead(GGBinaryReader r)
    {
        int version = r.Read<int>();

        if (version >= 1)
        {
            GemsPerDay = r.Read<int>();
            TotalDaysStartedWith = r.Read<int>();
            DaysCollected = r.Read<int>();
            DaysLeftToCollect = r.Read<int>();
            CreationTime = new DateTime(r.Read<long>());
            LastCollectedTime = new DateTime(r.Read<long>());
        }
        
        // Format 1 records have no LastUpdatedTime, so it is copied from LastCollectedTime; a
        // version below 1 reads nothing else but still gets this copy from the current
        // LastCollectedTime.
        if (version >= 2)
        {
            LastUpdatedTime = new DateTime(r.Read<long>());
        }
        else
        { 
            LastUpdatedTime = new DateTime(LastCollectedTime.Ticks);
        }
    }

    private void FailedRead()
    {
        // Defaults: 25 gems per day for 30 days, none collected, all 30 left, and all three
        // timestamps set to the current UTC time.
        GemsPerDay = 25;
        TotalDaysStartedWith = 30;
        DaysCollected = 0;
        DaysLeftToCollect = TotalDaysStartedWith;
        CreationTime = GGDate.UtcNow();
        LastCollectedTime = GGDate.UtcNow();
        LastUpdatedTime = GGDate.UtcNow();
    }
}
