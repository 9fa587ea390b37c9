/// <summary>
/// What a countdown meter does when it reaches zero.
/// </summary>
public enum TimeDownEndStateID
{
    ShowExpired,
    Destroy
}
