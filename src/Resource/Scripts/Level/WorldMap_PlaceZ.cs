/*
 * Editor-only helper that, while the scene is being edited, maps the object's Y within K_YRANGE
 * onto a Z within K_ZRANGE plus AdditionalZPush on every Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldMap_PlaceZ : MonoBehaviour
{
	public static RangeF K_YRANGE = new RangeF( 18f, 25f );
	public static RangeF K_ZRANGE = new RangeF( 0f, 1f );
	
	public bool InvertSort;
	public float AdditionalZPush;
	
	private float X{ get{ return transform.position.x; } }
	private float Y{ get{ return transform.position.y; } }
	private float Z{ get{ return transform.position.z; } }

	void Start()
	{
		if( ( Application.isEditor == false ) || ( Application.isPlaying == true ) )
		{
			enabled = false;
			return;
		}
	}

	void Update () 
	{
		float percent = K_YRANGE.GetPercentOfRangeAtValue( Y );
		if( InvertSort )
		{
			// All three branches give 1 - percent: 1.2 becomes -0.2, and -0.3 becomes 1.3.
			if( percent > 1f )
			{
				percent -= 1f;
				percent *= -1f;
			}
			else if( percent < 0f )
			{
				percent *= -1f;
				percent += 1f;
			}
			else
			{
				percent = 1f - percent;
			}
		}
		float newZ = K_ZRANGE.GetValueAtPercentOfRange( percent );
		transform.position = new Vector3( X, Y, newZ + AdditionalZPush );
	}
}
