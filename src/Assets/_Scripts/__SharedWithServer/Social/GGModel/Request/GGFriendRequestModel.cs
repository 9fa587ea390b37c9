/*
 * Friend request that carries a source and a numeric status alongside the base request fields.
 */
namespace BrataRen.MergeDragons
{
    public class GGFriendRequestModel : GGBaseRequestModel
    {
        public string SenderId;
        public string FriendSource;

        public int FriendRequestStatus;
        public GGFriendRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus) : base(i_from, i_to, i_requestKey)
        {
            FriendSource = i_friendSource;
            FriendRequestStatus = i_friendRequestStatus;
        }

        /// <summary>
        /// Used when only the sender's id is known: From stays null and SenderId holds the id,
        /// whereas the other constructor leaves SenderId null.
        /// </summary>
        public GGFriendRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus) : base(null, i_to, i_requestKey)
        {
            SenderId = i_senderId;
            FriendSource = i_friendSource;
            FriendRequestStatus = i_friendRequestStatus;
        }
    }
}
