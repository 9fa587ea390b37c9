/// <summary>
/// A float range read from a data cell ("min, max" or a single value).
/// </summary>
public class RangeF
{
    public float Min;
    public float Max;

    public RangeF( float min, float max )
    {
        Min = min;
        Max = max;
    }

    public bool Contains( float value )
    {
        return value >= Min && value <= Max;
    }

    public float ClampF( float value )
    {
        return UnityEngine.Mathf.Clamp( value, Min, Max );
    }

    public float Random()
    {
        return UnityEngine.Random.Range( Min, Max );
    }

    public float GetValueAtPercentOfRange( float percent )
    {
        return Min + ( Max - Min ) * percent;
    }

    public float GetPercentOfRangeAtValue( float value )
    {
        if ( Max == Min )
            return 0f;
        return ( value - Min ) / ( Max - Min );
    }
}
