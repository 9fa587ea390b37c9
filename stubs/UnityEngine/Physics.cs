// Stand-in for the Unity engine: colliders and 2D physics. No physics runs: colliders keep their values and no ray hits anything.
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
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}
	public class CircleCollider2D : Collider2D { }
	public class PolygonCollider2D : Collider2D { }

	public struct RaycastHit2D
	{
		public Collider2D collider => null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) => null;
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => new RaycastHit2D[0];
	}
}
