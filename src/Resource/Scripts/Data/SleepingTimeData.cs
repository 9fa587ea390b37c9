/*
 * Holds one row per mastery tier with work-capacity, sleep-duration and gem-skip values. LoadData
 * fills a shared static list that every other static method reads, so LoadData must run first.
 * Star counts become tiers by walking that list in order and stopping at the first row whose
 * StarThreshold exceeds the count, which relies on rows being sorted by ascending threshold.
 * Mastery level is the number of rows passed. The per-star lookups use the row at that same
 * position, falling back to the last row once the count is past the top threshold.
 */
using System.Collections.Generic;

// SleepingTimeData - Data that loaded from a spreadsheet defining the durations are the player's work cycle, and how long the player
// must wait before working again.
public class SleepingTimeData
{
	private const string k_DataResourceFileName = "_Data_SleepingTime";

	/// <summary>
	/// Filled in spreadsheet row order; the lookups below treat a row's position as its mastery
	/// level.
	/// </summary>
	private static List<SleepingTimeData> _sleepingTimeData;

	public int StarThreshold;
	public int VeryLowActionCount;
	public int LowActionCount;
	public int MidActionCount;
	public int HighActionCount;
	public int LowSleepingTime;
	public int MidSleepingTime;
	public int HighSleepingTime;
	public int VeryLowGemSkipCost;
	public int LowGemSkipCost;
	public int MidGemSkipCost;
	public int HighGemSkipCost;

	public SleepingTimeData( ExcelRow row )
	{
		StarThreshold		= (int)row["STAR AMOUNT"];
		VeryLowActionCount	= (int)row["VERY LOW ACTION COUNT"];
		LowActionCount		= (int)row["LOW ACTION COUNT"];
		MidActionCount		= (int)row["MID ACTION COUNT"];
		HighActionCount		= (int)row["HIGH ACTION COUNT"];
		LowSleepingTime		= (int)row["LOW SLEEP TIME"];
		MidSleepingTime		= (int)row["MID SLEEP TIME"];
		HighSleepingTime	= (int)row["HIGH SLEEP TIME"];
		VeryLowGemSkipCost  = (int)row["VERY LOW COST"];
		LowGemSkipCost		= (int)row["LOW COST"];
		MidGemSkipCost		= (int)row["MID COST"];
		HighGemSkipCost		= (int)row["HIGH COST"];
	}

	public enum WorkCapacityVariant
	{
		VeryLow,
		Low,
		Mid,
		High,
	}

	public enum SleepingTimeVariant
	{
		Low,
		Mid,
		High,
	}

	/// <summary>
	/// Each threshold reached moves tierBegin up, and tierEnd stops at the first threshold not
	/// reached. With thresholds 0, 10, 25 and starCount 12 this gives level 2, tierBegin 10 and
	/// tierEnd 25, so progressInTier is 2 and pointsInTier is 15. Past the last threshold, tierEnd
	/// equals tierBegin and pointsInTier is 0; an empty list gives all zeros.
	/// </summary>
	public static void GetMasteryLevelDataFromStarCount( int starCount, out int masteryLevel, out int progressInTier, out int pointsInTier )
	{
		int	tierEnd		= 0;
		int	tierBegin	= 0;

		masteryLevel = 0;

		foreach( var data in _sleepingTimeData )
		{
			tierEnd = data.StarThreshold;
			if( data.StarThreshold <= starCount )
			{
				tierBegin = data.StarThreshold;
				masteryLevel++;
			}
			else
			{
				break;
			}
		}

		progressInTier = starCount - tierBegin;
		pointsInTier   = tierEnd	- tierBegin;
	}

	/// <summary>
	/// Counts thresholds at or below starCount up to the first one that exceeds it; thresholds 0,
	/// 10, 25 give 0 for a negative count, 2 for 12 and 3 for 30.
	/// </summary>
	public static int GetMasteryLevel( int starCount )
	{
		int masteryLevel = 0;
		
		foreach( var data in _sleepingTimeData )
		{
			if( data.StarThreshold > starCount )
			{
				break;
			}

			masteryLevel++;
		}

		return masteryLevel;
	}

	public static int GetSleepingTimeAtStarCount( int starCount, SleepingTimeVariant sleepingTimeVariant )
	{
		SleepingTimeData data = GetDataAtLevel( starCount );
		int				 duration = 0;
		
		// A variant outside the enum leaves duration at 0.
		switch( sleepingTimeVariant )
		{
			case SleepingTimeVariant.Low:	duration = data.LowSleepingTime;	break;
			case SleepingTimeVariant.Mid:	duration = data.MidSleepingTime;	break;
			case SleepingTimeVariant.High:	duration = data.HighSleepingTime;	break;
		}
		
		return duration;
	}

	public static int GetBaseWorkCapacityAtMasteryLevel( int masteryLevel, WorkCapacityVariant workCapacityVariant )
	{
		// Clamps to the last row so levels past the top tier reuse its values; a negative level or
		// an empty list throws.
		SleepingTimeData data = _sleepingTimeData[masteryLevel < _sleepingTimeData.Count ? masteryLevel : _sleepingTimeData.Count - 1];
		int				 count = 0;
		
		switch( workCapacityVariant )
		{
			case WorkCapacityVariant.VeryLow:	count = data.VeryLowActionCount;	break;
			case WorkCapacityVariant.Low:		count = data.LowActionCount;		break;
			case WorkCapacityVariant.Mid:		count = data.MidActionCount;		break;
			case WorkCapacityVariant.High:		count = data.HighActionCount;		break;
		}

		return count;
	}

	public static int GetBaseWorkCapacityAtStarCount( int starCount, WorkCapacityVariant workCapacityVariant )
	{
		SleepingTimeData data  = GetDataAtLevel( starCount );
		int				 count = 0;

		switch( workCapacityVariant )
		{
			case WorkCapacityVariant.VeryLow:	count = data.VeryLowActionCount;	break;
			case WorkCapacityVariant.Low:		count = data.LowActionCount;		break;
			case WorkCapacityVariant.Mid:		count = data.MidActionCount;		break;
			case WorkCapacityVariant.High:		count = data.HighActionCount;		break;
		}

		return count;
	}

	public static int GetGemSkipCost( int starCount, WorkCapacityVariant workCapacityVariant )
	{
		SleepingTimeData data = GetDataAtLevel( starCount );
		// Starts at the very-low cost, so an unmatched variant returns that cost instead of 0.
		int cost				 = data.VeryLowGemSkipCost;
		
		switch( workCapacityVariant )
		{
			case WorkCapacityVariant.VeryLow:	cost = data.VeryLowGemSkipCost; break;
			case WorkCapacityVariant.Low:		cost = data.LowGemSkipCost;		break;
			case WorkCapacityVariant.Mid:		cost = data.MidGemSkipCost;		break;
			case WorkCapacityVariant.High:		cost = data.HighGemSkipCost;	break;
		}

		return cost;
	}

	/// <summary>
	/// Returns the first row whose threshold is above starCount, and that row's index equals
	/// GetMasteryLevel(starCount). Thresholds 0, 10, 25 and 12 stars pick the 25 row at index 2,
	/// which matches GetBaseWorkCapacityAtMasteryLevel(2).
	/// </summary>
	static private SleepingTimeData GetDataAtLevel( int starCount )
	{
		SleepingTimeData sleepingTimeData = null;
		
		foreach( var data in _sleepingTimeData )
		{
			if( data.StarThreshold > starCount )
			{
				sleepingTimeData = data;
				break;
			}
		}

		// No threshold exceeds starCount, so the top tier's row is used; on an empty list this
		// index is -1 and throws.
		if( sleepingTimeData == null )
		{
			sleepingTimeData = _sleepingTimeData[_sleepingTimeData.Count -1];
		}

		return sleepingTimeData;
	}
	
	public static void LoadData()
	{
		// Calling this again replaces the list rather than appending to it.
		ExcelTextDatabase file = new ExcelTextDatabase( new string[] { k_DataResourceFileName } );

		_sleepingTimeData = new List<SleepingTimeData>();

		foreach( var row in file.Rows )
		{
			_sleepingTimeData.Add( new SleepingTimeData( row ) );
		}
	}


}
