/// <summary>
/// Marks a set of gameplay statistics.
/// </summary>
public interface IMDStats
{
}
