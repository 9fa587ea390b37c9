using System;

/// <summary>
/// Unix epoch time helpers (UTC seconds since 1970-01-01).
/// </summary>
public static class TimeUtils
{
	public static int GetEpochTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static DateTime FromEpochSeconds(long seconds)
	{
		return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
	}
}
