// Stand-in for the Unity engine: colliders and 2D physics. No physics runs: colliders keep their values; a 2D ray or point
// query finds the enabled Collider2D on active objects whose bounds (a BoxCollider2D's size, scaled with its object) hold the point;
// objects on the UI layer (NGUI's, icons included) are left to NGUI's camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}
	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale));
	}
	public class CircleCollider2D : Collider2D { }
	public class PolygonCollider2D : Collider2D { }

	public struct RaycastHit2D
	{
		internal Collider2D m_collider;
		public Collider2D collider => m_collider;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		/// <summary>The colliders holding the point, the one nearest the camera (smallest z) first.</summary>
		static IEnumerable<Collider2D> At(Vector2 point) => Frames.s_objects.ToArray()
			.Where(go => !go.m_destroyed && !go.m_asset && go.activeInHierarchy && go.layer != 5)
			.SelectMany(go => go.GetComponents<Collider2D>())
			.Where(c => c.enabled && c.bounds.min.x <= point.x && point.x <= c.bounds.max.x && c.bounds.min.y <= point.y && point.y <= c.bounds.max.y)
			.OrderBy(c => c.transform.position.z);

		public static Collider2D OverlapPoint(Vector2 point) => At(point).FirstOrDefault();
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D { m_collider = At(origin).FirstOrDefault() };
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => At(origin).Select(c => new RaycastHit2D { m_collider = c }).ToArray();
	}
}
