using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;

/// <summary>
/// Game backend module for the Merge Dragons social features (profiles, friends, gifts), sent through the MD social remote adapter.
/// </summary>
public class MDSocialGBSModule : AbstractGameBackendServiceModule
{
    private IMDSocialRemoteAdapter adapter;

    public override void Awake()
    {
        adapter = new GameSparksMDSocialRemoteAdapter();

        status = EnumModuleStatus.AWAKE;
        if (logger != null)
        {
            logger.Info("GameBackendService MDSocial module is awake!");
    }
    }

    public override void Start()
    {
        status = EnumModuleStatus.STARTED;
        if (logger != null)
        {
            logger.Info("GameBackendService MDSocial module is started!");
    }
    }

    public override void Destroy()
    {
        adapter = null;

        status = EnumModuleStatus.DESTROYED;
        if (logger != null)
        {
            logger.Info("GameBackendService MDSocial module is destroyed!");
    }
    }

    public void BlockPlayer(BlockPlayerRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<BlockPlayerRequest>)null : adapter.BlockPlayer);
    }

    public void GetFriendLists(GetFriendListsRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetFriendListsRequest>)null : adapter.GetFriendLists);
    }

    public void GetFriendRequests(GetFriendRequestsRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetFriendRequestsRequest>)null : adapter.GetFriendRequests);
    }

    public void GetGiftLists(GetGiftListsRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetGiftListsRequest>)null : adapter.GetGiftLists);
    }

    public void GetPlayerCampData(GetPlayerCampDataRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetPlayerCampDataRequest>)null : adapter.GetPlayerCampData);
    }

    public void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetPlayerProfileByIDListGBSRequest>)null : adapter.GetPlayerProfileByIDList);
    }

    public void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetPlayerProfileByTagGBSRequest>)null : adapter.GetPlayerProfileByTag);
    }

    public void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<GetRandomFriendSuggestionsRequest>)null : adapter.GetRandomFriendSuggestions);
    }

    public void RespondFriendRequest(RespondFriendRequestRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<RespondFriendRequestRequest>)null : adapter.RespondFriendRequest);
    }

    public void RespondGiftRequest(RespondGiftRequestRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<RespondGiftRequestRequest>)null : adapter.RespondGiftRequest);
    }

    public void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<RespondGiftRequestBulkRequest>)null : adapter.RespondGiftRequestBulk);
    }

    public void SendFriendRequest(SendFriendRequestRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<SendFriendRequestRequest>)null : adapter.SendFriendRequest);
    }

    public void SendGift(SendGiftRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<SendGiftRequest>)null : adapter.SendGift);
    }

    public void UnblockPlayer(UnblockPlayerRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<UnblockPlayerRequest>)null : adapter.UnblockPlayer);
    }

    public void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<UpdatePlayerMetaProfileRequest>)null : adapter.UpdatePlayerMetaProfile);
    }

    public void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request)
    {
        send(i_request, adapter == null ? (System.Action<UpdatePlayerProfileCampDataRequest>)null : adapter.UpdatePlayerProfileCampData);
    }

    private void send<T>(T i_request, System.Action<T> i_call) where T : BaseMDGBSRequest
    {
        if (i_request == null)
        {
            return;
        }

        if (i_call == null)
        {
            i_request.ErrorCallback?.Invoke(new GameBackendServiceException("MDSocial module adapter is not set."));
            return;
        }

        if (!i_request.Validate())
        {
            i_request.ErrorCallback?.Invoke(new GameBackendServiceException("Invalid " + typeof(T).Name + "."));
            return;
        }

        i_call(i_request);
    }
}
