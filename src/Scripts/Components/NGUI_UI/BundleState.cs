/// <summary>
/// State of a bundle kept in the database under its ID.
/// </summary>
public enum BundleState
{
    NONE = 0,
    STARTED = 1,
    SHOW_POPUP = 2,
    EXPIRED = 3,
    OWNED = 4
}
