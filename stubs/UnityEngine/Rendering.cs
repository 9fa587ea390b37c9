// Stand-in for the Unity engine: cameras, renderers, animators and immediate-mode GUI. Nothing is drawn: they keep what is set on them.
// Camera maps screen pixels to world points as an orthographic camera does (the host taps in screen pixels).
using UnityEngine.Events;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		/// <summary>The first enabled camera on an active object tagged MainCamera, else the first such camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Frames.s_objects)
					if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
					{
						if (go.tag == "MainCamera") return c;
						first ??= c;
					}
				return first;
			}
		}
		float UnitsPerPixel => 2f * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel, p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, p.z + position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f, (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
		}
	}

	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>No geometry: a point at the object's position.</summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public SpriteMaskInteraction maskInteraction { get; set; }
	}

	/// <summary>Nothing is animated. Its clips' events, which the view gives as "trigger seconds method", are kept: the clip a
	/// trigger starts calls the method on the object's scripts that many seconds later, as a clip's animation event does;
	/// and the children its clips show ("trigger child"): the clip makes them active.</summary>
	public class Animator : Behaviour
	{
		public string[] clipEvents = new string[0], clipShows = new string[0];
		public void SetTrigger(string name)
		{
			foreach (string[] e in System.Linq.Enumerable.Select(clipShows, e => e.Split(' ')))
				if (e[0] == name)
					foreach (Transform t in GetComponentsInChildren<Transform>(true)) if (t.name == e[1]) t.gameObject.SetActive(true);
			foreach (string[] e in System.Linq.Enumerable.Select(clipEvents, e => e.Split(' ')))
				if (e[0] == name)
					foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
						if (Frames.Method(mb.GetType(), e[2], 0) != null) mb.Invoke(e[2], float.Parse(e[1], System.Globalization.CultureInfo.InvariantCulture));
		}
		public void Update(float deltaTime) { }
	}

	public sealed class GUILayoutOption { }
	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; }
	}
	/// <summary>No screen to draw on: buttons are never pressed.</summary>
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static bool Button(string text, params GUILayoutOption[] options) => false;
		public static void TextArea(string text) { }
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour { }
}
