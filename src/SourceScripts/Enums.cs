/// <summary>
/// Empty class with no members in its body.
/// </summary>
public class Enums
{
}
