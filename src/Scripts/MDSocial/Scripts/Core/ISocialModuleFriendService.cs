using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;

/// <summary>
/// The friends feature as the game uses it: profile, friend lists, requests, gifts, camp visits and social dragons.
/// </summary>
public interface ISocialModuleFriendService : IService
{
    bool IsAuthenticated();

    void Authenticate(Action<bool> callback);

    bool IsSocialModuleEnabled();

    GGUserModel.Player GetMyUserModel();

    bool HasCampProfileBeenSet();

    void SetUserStats(int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered, string i_bestLevelId, Action i_successCallback, Action i_errorCallback);

    void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback);

    void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback);

    void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback);

    void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback);

    void GetUserByTag(string tag, Action<GGUserModel> i_successCallback, Action i_errorCallback);

    void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback = null);

    int GetRequestCount();

    void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback);

    void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback);

    bool HasInviteBeenSent(GGUserModel user);

    void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback);

    void BlockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback);

    void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback);

    void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback);

    void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback, Action<int> i_errorCallback);

    bool HasUserBeenSentGift(GGUserModel user);

    int GetNumberOfGiftsLeftToSend();

    bool IsGiftingInCooldown();

    string GetFormattedGiftCooldown();

    void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback);

    void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback);

    bool IsSuggestionsCacheExpired();

    string GetFormattedFindFriendsCooldown();

    void SocialInviteSent(Action<bool> callback);

    bool IsSocialInviteInCooldown();

    string GetFormattedInviteCooldown();

    bool CanClaimSocialDragon();

    void TryClaimSocialDragon(Action<bool> callback);

    void LinkFacebook(Action<bool> callback);

    void SetAsSecondaryDevice(string tag, Action<bool> callback);

    void HijackFacebookLink(Action<bool> callback);
}
