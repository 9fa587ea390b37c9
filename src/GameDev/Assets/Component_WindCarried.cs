using UnityEngine;

public class Component_WindCarried : MonoBehaviour
{
	/// <summary>
	/// Wind blows only toward +x, so CheckForDeath looks only at the right edge.
	/// </summary>
	private static Vector2 k_WindDirection = new Vector2(1f, 0);

	// this is how far PAST the right edge of the board we have to get before we destroy the object
	private const float k_killWhenThisFarPastBoardRatio = 0.35f;
	
	private DrawnObject m_drawnObject;
	private float m_speed;

	void Awake()
	{
		m_drawnObject = GetComponent<DrawnObject>();
		
		// position ourselves at a random place above the top of the board
		Rect spawnArea = GuiManager.GetWorldSpaceRectOfScreenByRatio(
			ratioStartX: -0.3f,
			ratioEndX: 0.75f,
			ratioStartY: -0.1f,
			ratioEndY: 0.45f
		);

		// Lowering the range by the object's offset and height keeps the whole object inside the
		// vertical band.
		float heightOfThingInOrbitalSpace = m_drawnObject.transform.localPosition.y + m_drawnObject.Renderer.bounds.size.y;

		m_drawnObject.SetRootPosition(
			Globals.Random(spawnArea.xMin, spawnArea.xMax),
			Globals.Random(spawnArea.yMin - heightOfThingInOrbitalSpace, spawnArea.yMax - heightOfThingInOrbitalSpace)
		);
	}

	/// <summary>
	/// Until this is called the speed is 0 and the object stays put.
	/// </summary>
	public void Init(float speed)
	{
		m_speed = speed;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Game.IsSimulationPaused())
		{
			return;
		}

		// Drift pauses while the object is not idle, but the death check still runs.
		if(m_drawnObject.Idle())
		{
			m_drawnObject.MoveRootPositionAtSpeedInDirection(k_WindDirection, m_speed);
		}

		CheckForDeath();
	}
	
	private void CheckForDeath()
	{
		// With bounds max x 10 and width 20, the object is destroyed once past 17.
		if(m_drawnObject.X > Singleton<Board>.Instance.m_bounds.max.x + k_killWhenThisFarPastBoardRatio*Singleton<Board>.Instance.m_bounds.size.x)
		{
			m_drawnObject.DestroyDrawnObject();
		}
	}
}
