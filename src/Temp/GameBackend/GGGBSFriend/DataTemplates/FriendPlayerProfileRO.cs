namespace BrataRen.MergeDragons
{
    /// <summary>
    /// A friend entry of the friend backend's lists: the profile, where the friendship came from, and its status.
    /// </summary>
    public class FriendPlayerProfileRO
    {
        public PlayerProfileRO ProfileData { get; set; }
        public string Source { get; set; }
        public int Status { get; set; }
    }
}
