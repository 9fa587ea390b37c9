/*
 * A timer held as a pair of UTC tick counts, serialisable and cloneable. Every query compares
 * against DateTime.UtcNow.Ticks, and both reset methods keep the duration while moving the window
 * forward.
 */
using System;
using UnityEngine;

[Serializable]
public class GGClock : ICloneable
{
    public long timeStart;
    public long timeEnd;

    public GGClock() { }

    public GGClock(float inSeconds)
    {
        timeStart = now;
        // One tick is 100 ns, so 1.5 seconds becomes 15,000,000 ticks.
        timeEnd = timeStart + (long)(inSeconds * TimeSpan.TicksPerSecond);
    }

    public GGClock(long timeStart, long timeEnd)
    {
        this.timeStart = timeStart;
        this.timeEnd = timeEnd;
    }

    public long duration
    {
        get { return timeEnd - timeStart; }
    }

    public static long now
    {
        get { return DateTime.UtcNow.Ticks; }
    }

    public int GetCyclesElapsed()
    {
        return Mathf.FloorToInt((float)(now - timeStart) / duration);
    }

    public int GetRemaining()
    {
        // Rounds up, so 0.2 s left reports 1; the value goes negative once the clock is past due.
        return Mathf.CeilToInt((timeEnd - now) / (float)TimeSpan.TicksPerSecond);
    }

    public int GetElapsed()
    {
        return Mathf.CeilToInt((now - timeStart) / (float)TimeSpan.TicksPerSecond);
    }

    public bool IsDue()
    {
        return now >= timeEnd;
    }

    public void Reset()
    {
        timeEnd = now + duration;
        timeStart = now;
    }

    public void ResetCycleSensitive()
    {
        long duration = this.duration;
        // Advances by whole durations to keep the original phase. For example, start 0, end 10 and
        // now 25 gives end 30 and start 20.
        while (this.timeEnd < now)
        {
            this.timeEnd += duration;
        }
        this.timeStart = this.timeEnd - duration;
    }

    public object Clone()
    {
        return new GGClock(timeStart, timeEnd);
    }
}
