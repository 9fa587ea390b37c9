namespace BrataRen.MergeDragons
{
    public interface IMDSocialRemoteAdapter
    {
        void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request);

        void GetPlayerProfileByID(GetPlayerProfileByIDGBSRequest i_request);

        void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request);

        void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request);

        void UpdatePlayerProfileCampName(UpdatePlayerProfileCampNameRequest i_request);

        void UpdatePlayerProfilePictureURL(UpdatePlayerProfilePictureURLRequest i_request);

        void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request);

        void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request);

        void GetPlayerCampData(GetPlayerCampDataRequest i_request);

        void AddPlayerAsFriend(AddPlayerAsFriendRequest i_request);

        void SendFriendRequest(SendFriendRequestRequest i_request);

        void RespondFriendRequest(RespondFriendRequestRequest i_request);

        void BlockPlayer(BlockPlayerRequest i_request);

        void UnblockPlayer(UnblockPlayerRequest i_request);

        void RemoveFriend(RemoveFriendRequest i_request);

        void SendGift(SendGiftRequest i_request);

        void GetFriendLists(GetFriendListsRequest i_request);

        void GetGiftLists(GetGiftListsRequest i_request);

        void RespondGiftRequest(RespondGiftRequestRequest i_request);

        void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request);

        void GetFriendRequests(GetFriendRequestsRequest i_request);

        void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request);
    }
}
