/*
 * Shared base for social requests: the sender and recipient users, plus the key that identifies
 * the request.
 */
namespace BrataRen.MergeDragons
{
    public abstract class GGBaseRequestModel
    {
        public GGUserModel From;
        public GGUserModel To;
        public string RequestKey;

        protected GGBaseRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey)
        {
            From = i_from;
            To = i_to;
            RequestKey = i_requestKey;
        }
    }
}
