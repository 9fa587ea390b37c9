/// <summary>
/// The signed-in Facebook user.
/// </summary>
public class FBUser
{
    public string Id { get; set; }
}
