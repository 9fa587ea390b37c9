/*
 * Unity component carrying one inspector flag, ShouldLogTime, off by default.
 */
using UnityEngine;

public class TimescaleOverride: MonoBehaviour
{
	public bool ShouldLogTime = false;
}
