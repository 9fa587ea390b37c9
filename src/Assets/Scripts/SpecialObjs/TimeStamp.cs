using System;

/// <summary>
/// A moment in UTC seconds since 1970: now, or an appointment some seconds ahead (energy refill, a dragon's wake-up).
/// </summary>
public class TimeStamp
{
    private ulong m_timestamp;

    public static ulong Current
    {
        get { return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    public TimeStamp()
    {
        m_timestamp = Current;
    }

    // An appointment secondsFromNow seconds ahead.
    public TimeStamp( int secondsFromNow )
    {
        ResetTo( secondsFromNow );
    }

    public TimeStamp( SaveData_TimeStamp data )
    {
        m_timestamp = data.m_timestamp;
    }

    public TimeStamp( GGBinaryReader r ) : this( new SaveData_TimeStamp( r ) ) { }

    public static implicit operator ulong( TimeStamp t )
    {
        return t.m_timestamp;
    }

    public int SecondsLeft
    {
        get { return Math.Max( 0, Appointment_SecondsUntil() ); }
    }

    public bool Done { get { return Current >= m_timestamp; } }
    public bool Going { get { return !Done; } }

    public void ResetTo( int secondsFromNow )
    {
        m_timestamp = Current + (ulong)Math.Max( 0, secondsFromNow );
    }

    // Seconds until the appointment; negative once it has passed.
    public int Appointment_SecondsUntil()
    {
        return (int)( (long)m_timestamp - (long)Current );
    }

    // How many appointments of cycleSeconds each have come due by now. With reschedule the stamp moves to the next one still ahead.
    public int Appointment_GetElapsedCycles( int cycleSeconds, bool reschedule )
    {
        ulong now = Current;
        if ( now < m_timestamp || cycleSeconds <= 0 )
            return 0;

        int cycles = 1 + (int)( ( now - m_timestamp ) / (ulong)cycleSeconds );
        if ( reschedule )
            m_timestamp += (ulong)cycles * (ulong)cycleSeconds;
        return cycles;
    }

    public string GetDisplayStringOfCountdown( bool clockStyle, int maxUnits )
    {
        return Timer.GetDisplayString( SecondsLeft, clockStyle, maxUnits );
    }

    public SaveData_TimeStamp GetSaveDataObject()
    {
        SaveData_TimeStamp data = new SaveData_TimeStamp();
        data.m_timestamp = m_timestamp;
        return data;
    }

    public void Write( GGBinaryWriter w )
    {
        GetSaveDataObject().Write( w );
    }
}
