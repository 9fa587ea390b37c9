/// <summary>
/// Constants shared by the friend system.
/// </summary>
public static class GGFriendsLib
{
    // Values of a friend profile's ProfileType.
    public static class GGFriendProfileType
    {
        public const int FRIEND = 1;
    }
}
