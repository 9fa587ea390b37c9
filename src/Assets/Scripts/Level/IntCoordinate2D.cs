// A pair of whole-number board coordinates.
public class IntCoordinate2D
{
    public int x;
    public int y;

    public IntCoordinate2D(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
