using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The game's small tweens, run over frames: punching an object's scale, sliding it to a place, shaking and fading the
/// camera. A tween is known by its object and context id; a new one with the same pair replaces it (or, not overriding,
/// is skipped while the other runs), and stopping one puts the object back as it was.
/// </summary>
public static class Tween
{
	public const float k_defaultPunchSeconds = 0.5f;
	public const float k_defaultPunchAmplitude = 0.2f;

	private class Running
	{
		public GameObject Target;
		public string ContextId;
		public Coroutine Coroutine;
		public Action Restore;
		public Vector3? BaseScale;
	}

	// Runs the tweens' coroutines; made on first use, kept across scenes.
	private class Runner : MonoBehaviour
	{
	}

	private static Runner s_runner;
	private static readonly List<Running> s_running = new List<Running>();

	public static void PunchScale(Object target, string contextId)
	{
		PunchScale(target, contextId, k_defaultPunchSeconds, k_defaultPunchAmplitude);
	}

	public static void PunchScale(GameObject target, string contextId, float seconds)
	{
		PunchScale(target, contextId, seconds, k_defaultPunchAmplitude);
	}

	public static void PunchScale(Object target, string contextId, float seconds, float amplitude)
	{
		GameObject go = GameObjectOf(target);
		if (go == null)
			return;

		Stop(go, contextId);
		Running other = s_running.Find(r => r.Target == go && r.BaseScale.HasValue);
		Vector3 baseScale = other != null ? other.BaseScale.Value : go.transform.localScale;
		Start(go, contextId, () => go.transform.localScale = baseScale, t => go.transform.localScale = baseScale * (1f + amplitude * Mathf.Sin(t * Mathf.PI)), seconds);
		Running started = Find(go, contextId);
		if (started != null)
			started.BaseScale = baseScale;
	}

	public static void MoveTo(GameObject target, string contextId, bool overrideExisting, float seconds, float x, float y)
	{
		if (target == null)
			return;
		if (Find(target, contextId) != null)
		{
			if (!overrideExisting)
				return;
			Stop(target, contextId, false);
		}

		Vector3 from = target.transform.position;
		Vector3 to = new Vector3(x, y, from.z);
		Start(target, contextId, null, t => target.transform.position = Vector3.Lerp(from, to, t), seconds);
	}

	public static void StopTweensOn(DrawnObject drawnObject)
	{
		if (drawnObject == null)
			return;
		for (int i = s_running.Count - 1; i >= 0; i--)
		{
			if (i < s_running.Count && s_running[i].Target == drawnObject.gameObject)
				Stop(s_running[i].Target, s_running[i].ContextId);
		}
	}

	/// <summary>Stops the tween of this object and context, putting the object back as it was before it.</summary>
	public static void Stop(GameObject target, string contextId, bool restore = true)
	{
		Running running = Find(target, contextId);
		if (running == null)
			return;
		s_running.Remove(running);
		if (running.Coroutine != null && s_runner != null)
			s_runner.StopCoroutine(running.Coroutine);
		if (restore && running.Restore != null && target != null)
			running.Restore();
	}

	public static void ShakeCamera()
	{
		ShakeCamera(1f);
	}

	public static void ShakeCamera(float amount)
	{
		ShakeCamera(amount, 0.5f);
	}

	public static void ShakeCamera(float amount, float seconds)
	{
		Shake(new Vector3(0.1f, 0.1f, 0f) * amount, seconds);
	}

	public static void ShakeCamera_Defeated()
	{
		Shake(new Vector3(0.3f, 0.3f, 0f), 1.5f);
	}

	public static void ShakeCamera_VerticalImpact()
	{
		Shake(new Vector3(0f, 0.15f, 0f), 0.3f);
	}

	// Fades the scene's sprites out over the given seconds.
	public static void FadeCameraOut(float seconds)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return;
		List<SpriteRenderer> sprites = new List<SpriteRenderer>(Object.FindObjectsOfType<SpriteRenderer>());
		List<Color> colors = sprites.ConvertAll(s => s.color);
		Start(camera.gameObject, "FadeCameraOut", null, t =>
		{
			for (int i = 0; i < sprites.Count; i++)
			{
				if (sprites[i] != null)
					sprites[i].color = new Color(colors[i].r, colors[i].g, colors[i].b, colors[i].a * (1f - t));
			}
		}, seconds);
	}

	// Moves the main camera by a random offset within range each frame, the offset dying away, and back at the end.
	private static void Shake(Vector3 range, float seconds)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return;
		Transform cam = camera.transform;
		Stop(cam.gameObject, "ShakeCamera");
		Vector3 offset = Vector3.zero;
		Start(cam.gameObject, "ShakeCamera", () => { cam.position -= offset; offset = Vector3.zero; }, t =>
		{
			cam.position -= offset;
			float left = 1f - t;
			offset = t >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-range.x, range.x), UnityEngine.Random.Range(-range.y, range.y), 0f) * left;
			cam.position += offset;
		}, seconds);
	}

	private static void Start(GameObject target, string contextId, Action restore, Action<float> apply, float seconds)
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("~Tween");
			Object.DontDestroyOnLoad(go);
			s_runner = go.AddComponent<Runner>();
		}

		Running running = new Running { Target = target, ContextId = contextId, Restore = restore };
		s_running.Add(running);
		running.Coroutine = s_runner.StartCoroutine(Play(running, apply, seconds));
	}

	private static IEnumerator Play(Running running, Action<float> apply, float seconds)
	{
		for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
		{
			if (running.Target == null)
			{
				s_running.Remove(running);
				yield break;
			}
			apply(elapsed / seconds);
			yield return null;
		}
		if (running.Target != null)
			apply(1f);
		s_running.Remove(running);
	}

	private static Running Find(GameObject target, string contextId)
	{
		return s_running.Find(r => r.Target == target && r.ContextId == contextId);
	}

	private static GameObject GameObjectOf(Object target)
	{
		GameObject go = target as GameObject;
		if (go != null)
			return go;
		Component component = target as Component;
		return component != null ? component.gameObject : null;
	}
}
