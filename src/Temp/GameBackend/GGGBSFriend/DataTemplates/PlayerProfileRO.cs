namespace BrataRen.MergeDragons
{
    /// <summary>
    /// A player's profile as the friend backend returns it.
    /// </summary>
    public class PlayerProfileRO
    {
        public string GGClientID { get; set; }
        public string PlayerTag { get; set; }
        public string PlayerName { get; set; }
        public string CampName { get; set; }
        public string ProfilePictureURL { get; set; }
        // GGFriendsLib.GGFriendProfileType
        public int ProfileType { get; set; }
        public PlayerMetaProfileRO MetaProfile { get; set; }
    }
}
