// The colours of FloatingText's info texts.
public enum InfoTextColorID
{
    Red,
    Green,
    Blue
}
