/// <summary>
/// An int range read from a data cell ("min, max" or a single value); both ends are included.
/// </summary>
public class RangeI
{
    public int Min;
    public int Max;

    public RangeI( int min, int max )
    {
        Min = min;
        Max = max;
    }

    public bool Contains( int value )
    {
        return value >= Min && value <= Max;
    }

    public int Random()
    {
        return UnityEngine.Random.Range( Min, Max + 1 );
    }

    public string ToReadableString()
    {
        return ( Min == Max ) ? Min.ToString() : Min + "-" + Max;
    }
}
