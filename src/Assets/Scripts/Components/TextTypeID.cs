// What a FloatingText shows.
public enum TextTypeID
{
    Text
}
