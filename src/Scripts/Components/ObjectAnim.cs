using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The little animations of board objects: appearing, spawning, being tapped, hit or pushed aside, and cells appearing
/// from the fog. Each is a Tween on the object's transform.
/// </summary>
public static class ObjectAnim
{
	private const string k_appear = "ObjectAnim_Appear";
	private const string k_jitter = "ObjectAnim_Jitter";
	private const string k_pushed = "ObjectAnim_Pushed";
	private const string k_potentialMatch = "ObjectAnim_PotentialMatch";
	private const float k_pushDistance = 0.25f;

	// Where each pushed object stood before it was pushed aside.
	private static readonly Dictionary<DrawnObject, Vector3> s_pushedFrom = new Dictionary<DrawnObject, Vector3>();

	public static void PlayNewObjectAppear(DrawnObject drawnObject)
	{
		PlayNewObjectAppear(drawnObject, false);
	}

	public static void PlayNewObjectAppear(DrawnObject drawnObject, bool big)
	{
		if (drawnObject != null)
			Tween.PunchScale(drawnObject, k_appear, 0.4f, big ? 0.5f : 0.25f);
	}

	public static void PlayNewUIIconObjectAppear(GameObject icon)
	{
		Tween.PunchScale(icon, k_appear, 0.4f, 0.25f);
	}

	public static void PlaySpawnedSomething(DrawnObject spawner)
	{
		if (spawner != null)
			Tween.PunchScale(spawner, k_appear, 0.3f, 0.15f);
	}

	public static void PlayTapBehaviorJitter(DrawnObject drawnObject)
	{
		if (drawnObject != null)
			Tween.PunchScale(drawnObject, k_jitter, 0.2f, -0.1f);
	}

	public static void PlayObjectHitByProjectile(Enemy enemy)
	{
		if (enemy != null)
			Tween.PunchScale(enemy, k_jitter, 0.25f, -0.2f);
	}

	public static void PlayCellAppears(int x, int y)
	{
		Cell cell = Singleton<Board>.Instance.GetCell(x, y, false, false);
		if (cell != null)
			Tween.PunchScale(cell, k_appear, 0.4f, 0.2f);
	}

	public static void StopPotentialMatch(DrawnObject drawnObject)
	{
		if (drawnObject != null)
			Tween.Stop(drawnObject.gameObject, k_potentialMatch);
	}

	// Moves the object a little away from the zone a dragged object is about to take.
	public static void PlayPushed(DrawnObject drawnObject, MetaCell pushZone)
	{
		if (drawnObject == null || pushZone == null)
			return;

		Vector3 from;
		if (!s_pushedFrom.TryGetValue(drawnObject, out from))
		{
			from = drawnObject.transform.position;
			s_pushedFrom[drawnObject] = from;
		}
		Vector3 away = from - pushZone.Center;
		away.z = 0f;
		away = away.sqrMagnitude > 0f ? away.normalized * k_pushDistance : new Vector3(k_pushDistance, 0f, 0f);
		Tween.MoveTo(drawnObject.gameObject, k_pushed, true, 0.15f, from.x + away.x, from.y + away.y);
	}

	public static void StopPushed(DrawnObject drawnObject, bool atOnce = false)
	{
		Vector3 from;
		if (drawnObject == null || !s_pushedFrom.TryGetValue(drawnObject, out from))
			return;
		s_pushedFrom.Remove(drawnObject);
		Tween.MoveTo(drawnObject.gameObject, k_pushed, true, atOnce ? 0f : 0.15f, from.x, from.y);
	}
}
