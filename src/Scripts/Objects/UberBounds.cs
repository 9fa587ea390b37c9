// A rectangle kept as its four edges.
public class UberBounds
{
	public float Left;
	public float Right;
	public float Top;
	public float Bottom;
}
