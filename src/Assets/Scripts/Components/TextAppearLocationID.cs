// Where a FloatingText info text appears beside the object it is about.
public enum TextAppearLocationID
{
    Above,
    Right
}
