/*
 * Gift request that carries a gift id alongside the base request fields.
 */
namespace BrataRen.MergeDragons
{
    public class GGGiftRequestModel : GGBaseRequestModel
    {
        public string SenderID;
        public string GiftID;
        public GGGiftRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_giftID) : base(i_from, i_to, i_requestKey)
        {
            GiftID = i_giftID;
        }

        /// <summary>
        /// Variant for a sender known only by id: From is null and SenderID is set, whereas the
        /// other constructor leaves SenderID null.
        /// </summary>
        public GGGiftRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_giftID) : base(null, i_to, i_requestKey)
        {
            SenderID = i_senderId;
            GiftID = i_giftID;
        }
    }
}
