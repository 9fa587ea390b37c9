using UnityEngine;

/// <summary>
/// A countdown in seconds that its owner advances each frame with Update( deltaTime ).
/// Time is the time left; AddTime counts it up (a stopwatch started at zero).
/// </summary>
public class Timer
{
    private float m_originalTime;
    private float m_time;
    private RangeF m_timeRange;

    public Timer() : this( 0f ) { }

    public Timer( float seconds )
    {
        m_originalTime = seconds;
        m_time = seconds;
    }

    public Timer( int minutes, float seconds, int milliseconds ) : this( minutes * 60f + seconds + milliseconds / 1000f ) { }

    // A lifetime picked at random in the range, picked again on each Reset().
    public Timer( RangeF range ) : this( range.Random() )
    {
        m_timeRange = range;
    }

    public Timer( SaveData_Timer data )
    {
        InitFromSaveData( data );
    }

    public float Time { get { return m_time; } }
    public bool Done { get { return m_time <= 0f; } }
    public bool Going { get { return m_time > 0f; } }

    // 0 at the start of the countdown, 1 when it is done.
    public float PercentElapsed
    {
        get { return m_originalTime <= 0f ? 1f : Mathf.Clamp01( 1f - m_time / m_originalTime ); }
    }

    public static float GetSeconds( float hours, float minutes, float seconds )
    {
        return hours * 3600f + minutes * 60f + seconds;
    }

    public void Update( float deltaTime )
    {
        Update( deltaTime, false );
    }

    // clampToZero: stop at zero instead of keeping how far the countdown overshot.
    public void Update( float deltaTime, bool clampToZero )
    {
        m_time -= deltaTime;
        if ( clampToZero && m_time < 0f )
            m_time = 0f;
    }

    public void AddTime( float seconds )
    {
        m_time += seconds;
    }

    public void Set( float seconds )
    {
        m_originalTime = seconds;
        m_time = seconds;
    }

    public void SetOriginalTime( float seconds )
    {
        m_originalTime = seconds;
        if ( m_time > seconds )
            m_time = seconds;
    }

    public void Reset()
    {
        if ( m_timeRange != null )
            m_originalTime = m_timeRange.Random();
        m_time = m_originalTime;
    }

    public void ResetToPercent( float percent )
    {
        m_time = m_originalTime * Mathf.Clamp01( percent );
    }

    public string GetDisplayString()
    {
        return GetDisplayString( m_time );
    }

    public static string GetDisplayString( float seconds )
    {
        return GetDisplayString( seconds, true );
    }

    public static string GetDisplayString( float seconds, bool clockStyle )
    {
        return GetDisplayString( seconds, clockStyle, 3 );
    }

    // clockStyle: "1:02:03" / "2:03"; otherwise "1h 2m 3s" with at most maxUnits units, largest first.
    public static string GetDisplayString( float seconds, bool clockStyle, int maxUnits )
    {
        int total = Mathf.Max( 0, Mathf.CeilToInt( seconds ) );
        int h = total / 3600;
        int m = ( total / 60 ) % 60;
        int s = total % 60;

        if ( clockStyle )
            return h > 0 ? string.Format( "{0}:{1:00}:{2:00}", h, m, s ) : string.Format( "{0}:{1:00}", m, s );

        int[] values = { h, m, s };
        string[] names = { "h", "m", "s" };
        int first = h > 0 ? 0 : ( m > 0 ? 1 : 2 );
        string result = string.Empty;
        for ( int i = first; i < 3 && i < first + maxUnits; i++ )
            result += ( i > first ? " " : "" ) + values[i] + names[i];
        return result;
    }

    public SaveData_Timer GetSaveDataObject()
    {
        SaveData_Timer data = new SaveData_Timer();
        data.m_timeLeft = m_time;
        data.m_originalTime = m_originalTime;
        data.m_exists_timeRange = m_timeRange != null;
        if ( m_timeRange != null )
        {
            data.m_timeRange = new SaveData_RangeF();
            data.m_timeRange.m_min = m_timeRange.Min;
            data.m_timeRange.m_max = m_timeRange.Max;
        }
        return data;
    }

    public void InitFromSaveData( SaveData_Timer data )
    {
        m_time = data.m_timeLeft;
        m_originalTime = data.m_originalTime;
        m_timeRange = ( data.m_exists_timeRange && data.m_timeRange != null ) ? new RangeF( data.m_timeRange.m_min, data.m_timeRange.m_max ) : null;
    }
}
