// A creature that moves about the board on its own rather than sitting in a cell.
public class Being : DrawnObject
{
}
