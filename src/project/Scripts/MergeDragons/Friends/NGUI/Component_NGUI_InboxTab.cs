using UnityEngine;
using System;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Friends;

public class Component_NGUI_InboxTab : MonoBehaviour
{
    public GameObject Spinner;
    public GameObject NoNewMessagesContainer;
    public GameObject ErrorMessage;
    public UIScrollView ScrollView;
    public Component_NGUI_FriendScrollItem InboxScrollItemPrefab;

    public UIButton CollectAllButton;
    public Component_NGUI_FriendRequestCountPip[] Pips;

    public UILabel GiftLeft;
    
    private List<Component_NGUI_FriendScrollItem> _inboxScrollItems;
    private Action<DrawnObject> _onGiftCollectedCallback;
    private List<string> _processedGifts = new List<string>();

    public void SetGiftCollectedCallback(Action<DrawnObject> callback)
    {
        _onGiftCollectedCallback = callback;
    }
    
    private void OnEnable()
    {
        StartCoroutine(UpdateStatus());
    }

    private IEnumerator UpdateStatus()
    {
        while (true)
        {
            ShowSpinner();
            
            LorraVex.GetFriendService().GetRequestsList(OnResponse, ShowErrorMessage);
            
            yield return new WaitForSeconds(60);
        }
    }

   

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void ShowSpinner()
    {
        ErrorMessage.SetActive(false);
        Spinner.SetActive(true);
    }

    private void ShowErrorMessage()
    {
        ErrorMessage.SetActive(true);
        Spinner.SetActive(false);
        NoNewMessagesContainer.SetActive(false);
    }

    void OnResponse(List<GGBaseRequestModel> requests)
    {
        if(ErrorMessage == null || Spinner == null) { return; }
        
        ErrorMessage.SetActive(false);
        Spinner.SetActive(false);
        
        if (_inboxScrollItems == null)
        {
            _inboxScrollItems = new List<Component_NGUI_FriendScrollItem>();
        }

        if (requests.Count == 0 && _inboxScrollItems.Count > 0)
        {
            
            for (int i = 0; i < _inboxScrollItems.Count; i++)
            {
                RemoveItem(_inboxScrollItems[i]);
            }
        }
        
        //activity feeds we have vs. activity feeds from server    
        if(_inboxScrollItems.Count == requests.Count) { return; }

        foreach (Component_NGUI_FriendScrollItem obj in _inboxScrollItems)
        {
            Destroy(obj.gameObject);
        }

        _inboxScrollItems = new List<Component_NGUI_FriendScrollItem>();

        foreach (var request in requests)
        {
            Component_NGUI_FriendScrollItem newItem = Instantiate(InboxScrollItemPrefab);
            newItem.gameObject.SetActive(false);
            _inboxScrollItems.Add(newItem);

            if (request is GGGiftRequestModel)
            {
                GGGiftRequestModel giftRequest = (GGGiftRequestModel)request;

                string displayname = ((giftRequest.From?.Name) ?? "??");

                newItem.Init(giftRequest,
                    new GGGiftModel(displayname, giftRequest.GiftID, giftRequest.RequestKey) ,
                    OnAcceptGiftClicked ,
                    OnGiftDeclined, OnGiftRequestBlockOrReportClicked
                );
            }

            if (request is GGFriendRequestModel)
            {
                GGFriendRequestModel friendRequest = (GGFriendRequestModel)request;

                newItem.Init(friendRequest.From, friendRequest,
                    OnFriendAccepted,
                    OnFriendDeclined, OnFriendBlocked, OnFriendRequestBlockOrReportClicked);
            }
            
        }
        

        LayoutScrollItems();
        UpdatePips();
    }

    void Update()
    {

        if(_inboxScrollItems == null) { return; }
        
        foreach (var inboxScrollItem in _inboxScrollItems)
        {
            
            inboxScrollItem.gameObject.SetActive(Mathf.Abs(inboxScrollItem.gameObject.transform.position.y) < UICamera.mainCamera.orthographicSize );
        }
    }

    void LayoutScrollItems(bool tweenIntoPosition = false)
    {
        int numItems = 0;
        int giftCount = 0;
        
        foreach (var inboxScrollItem in _inboxScrollItems)
        {
            
            inboxScrollItem.gameObject.transform.parent = ScrollView.transform;
            inboxScrollItem.transform.localScale = 1*Vector3.one;

            if(tweenIntoPosition) {

                LeanTween.moveLocal(inboxScrollItem.gameObject, new Vector3(0, 245 - (numItems * 152), 0), 0.2f).setEaseInOutQuad();
            }else {
                inboxScrollItem.transform.localPosition = new Vector3(0, 245 - (numItems * 152), 0);   
            }


            if (inboxScrollItem.IsGift)
            {
                giftCount++;
            }
            
            numItems++;

        }

        ScrollView.ResetPosition();
        NoNewMessagesContainer.SetActive(_inboxScrollItems.Count == 0);
        
        CollectAllButton.isEnabled = !(giftCount == 0);
        GiftLeft.text = string.Format("{0}/10", giftCount);
    }

    void OnAcceptGiftClicked(GGGiftModel gift, Component_NGUI_FriendScrollItem scrollItem)
    {
        if (!GGFriendUtils.IsConnectionActive())
        {
            GGFriendUtils.ShowGenericError();
            return;
        }
        
        if(_processedGifts.Contains(gift.GiftRequestKey)) { return; }
        _processedGifts.Add(gift.GiftRequestKey);
        
        LorraVex.GetFriendService().RespondGiftRequest(gift.GiftRequestKey, 1, keys =>
        {
            if (keys.Count == 0)
            {
                return;
            }
            
            GGAnalyticsHelper.SendFriendsEvent("accept_gift",scrollItem.User?.ServogramId,scrollItem.User?.Tag);
            
            string nameToReward = gift.GiftId;
            if(!HasEverReceivedGift())
            {
                nameToReward = "Dragon_Friend_0";
                SetEverReceivedGift();
            }
            var drawnObject = GGFriendUtils.DropGiftsInCamp(new List<string>{nameToReward});

            RemoveItem(scrollItem);
            
            UpdatePips();
            
            if (_onGiftCollectedCallback != null)
            {
                _onGiftCollectedCallback.Invoke(drawnObject);
            }
        },
        () =>
        {
            GGFriendUtils.ShowGenericError();
            _processedGifts.Remove(gift.GiftRequestKey);
        });
    }

    void OnGiftDeclined(GGGiftModel gift, Component_NGUI_FriendScrollItem scrollItem)
    {
        LorraVex.GetFriendService().RespondGiftRequest(gift.GiftRequestKey, 2, keys =>
        {
            GGAnalyticsHelper.SendFriendsEvent("reject_gift",scrollItem.User?.ServogramId,scrollItem.User?.Tag);
            RemoveItem(scrollItem);
            
            UpdatePips();
        }, GGFriendUtils.ShowGenericError);
    }

    void RemoveItem(Component_NGUI_FriendScrollItem scrollItem)
    {
        if(_inboxScrollItems == null || scrollItem == null) { return; }
        
        _inboxScrollItems.Remove(scrollItem);

        LeanTween.moveLocalX(scrollItem.gameObject, -1600, 0.2f).setEaseInOutQuad().setOnComplete(()=>
        {
            Destroy(scrollItem.gameObject);
            LayoutScrollItems(true);
        });
    }

    void OnFriendAccepted(GGFriendRequestModel i_friendRequestModel ,Component_NGUI_FriendScrollItem i_scrollItem)
    {
        LorraVex.GetFriendService().RespondFriendRequest(i_friendRequestModel, 0, i_requestKey =>
        {
            GGAnalyticsHelper.SendFriendsEvent("accept_invitation",i_friendRequestModel.From.ServogramId,i_friendRequestModel.From.Tag);
            RemoveItem(i_scrollItem);
            UpdatePips();
        }, GGFriendUtils.ShowGenericError);
    }

    void OnFriendDeclined(GGFriendRequestModel i_friendRequestModel ,Component_NGUI_FriendScrollItem i_scrollItem)
    {
        LorraVex.GetFriendService().RespondFriendRequest(i_friendRequestModel, 1, i_requestKey =>
        {
            GGAnalyticsHelper.SendFriendsEvent("reject_invitation",i_friendRequestModel.From.ServogramId,i_friendRequestModel.From.Tag);
            RemoveItem(i_scrollItem);
            UpdatePips();
        }, GGFriendUtils.ShowGenericError);
    }

    private void OnFriendRequestBlockOrReportClicked(GGFriendRequestModel i_friendRequestModel, Component_NGUI_FriendScrollItem i_scrollItem)
    {
        GGFriendUtils.ShowBlockOrReportUserPopup(i_friendRequestModel.From, () =>
        {
            OnFriendBlocked(i_friendRequestModel, i_scrollItem);
        });
    }
    
    private void OnGiftRequestBlockOrReportClicked(GGGiftRequestModel i_giftRequestModel, Component_NGUI_FriendScrollItem i_scrollItem)
    {
        GGFriendUtils.ShowBlockOrReportUserPopup(i_giftRequestModel.From, () =>
        {
            string displayname = ((i_giftRequestModel.From?.Name) ?? "??");

            OnGiftDeclined(new GGGiftModel(displayname, i_giftRequestModel.GiftID, i_giftRequestModel.RequestKey) ,i_scrollItem );
            RemoveItem(i_scrollItem);
            LorraVex.GetFriendService().BlockPlayer(i_giftRequestModel.From, () => { }, () => {  });

            if (i_giftRequestModel.From is GGUserModel.Friend friend)
            {
                friend.IsBlocked = true;
            }
            
            UpdatePips();
        });
    }

    void OnFriendBlocked(GGFriendRequestModel i_friendRequestModel, Component_NGUI_FriendScrollItem i_scrollItem)
    {
        LorraVex.GetFriendService().RespondFriendRequest(i_friendRequestModel, 1, i_requestKey =>
        {
            GGAnalyticsHelper.SendFriendsEvent("block_invitation",i_friendRequestModel.From.ServogramId,i_friendRequestModel.From.Tag);
            RemoveItem(i_scrollItem);

            LorraVex.GetFriendService().BlockPlayer(i_friendRequestModel.From, () => { }, () => {  });
            
            UpdatePips();
        }, GGFriendUtils.ShowGenericError);
    }

    
    void OnFriendReportClicked(GGUserModel userModel)
    {
        GGFriendUtils.ShowBlockOrReportUserPopup(userModel, GGFriendUtils.GetDefaultBlockAction(userModel));
    }

    public void OnCollectAllClicked()
    {
        if((_inboxScrollItems?.Count ?? 0) <= 0){ return; }


        if (!GGFriendUtils.IsConnectionActive())
        {
            GGFriendUtils.ShowGenericError();
            return;
        }
        
        List<string> giftIds = new List<string>();
        List<string> giftKeys = new List<string>();
        if (!HasEverReceivedGift() && _inboxScrollItems[0].Gift != null)
        {
            _inboxScrollItems[0].Gift.GiftId = "Dragon_Friend_0";
            SetEverReceivedGift();
        }
        
        foreach (var scrollItem in _inboxScrollItems)
        {
            if(scrollItem.Gift != null && !_processedGifts.Contains(scrollItem.Gift.GiftRequestKey) )
            {
                giftIds.Add(scrollItem.Gift.GiftId);
                giftKeys.Add(scrollItem.Gift.GiftRequestKey);
                _processedGifts.Add(scrollItem.Gift.GiftRequestKey);
            }
        }

        if (giftKeys.Count == 0)
        {
            return;
        }

        LorraVex.GetFriendService().RespondGiftRequestBulk(giftKeys, 1, keys =>
        {
            var drawnObject = GGFriendUtils.DropGiftsInCamp(giftIds);

            List<Component_NGUI_FriendScrollItem> _tmp = new List<Component_NGUI_FriendScrollItem>();
            foreach (var item in _inboxScrollItems)
            {
                foreach (var key in giftKeys)
                {
                    if (item.Gift != null && item.Gift.GiftRequestKey == key)
                    {
                        GGAnalyticsHelper.SendFriendsEvent("accept_gift",item.User?.ServogramId,item.User?.Tag);
                        _tmp.Add(item);
                    }
                }
            }

            foreach (var item in _tmp)
            {
                RemoveItem(item);
            }


            AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_CollectGift, 1.0f);
            
            if (_onGiftCollectedCallback != null)
            {
                _onGiftCollectedCallback.Invoke(drawnObject);
            }
            
            UpdatePips();
        },
            () =>
            {
                GGFriendUtils.ShowGenericError();
                foreach (var giftKey in giftKeys)
                {
                    _processedGifts.Remove(giftKey);
                }
                
            });
    }
    private void UpdatePips()
    {
        foreach (var pip in Pips)
        {
            pip.UpdateUI();
        }
    }

    #region GameDataTemp
    private bool HasEverReceivedGift()
    {
        return PlayerPrefs.HasKey("MD_FRIEND_GIFT_EVER");
    }

    private void SetEverReceivedGift()
    {
        PlayerPrefs.SetInt("MD_FRIEND_GIFT_EVER", 1);
        PlayerPrefs.Save();
    }
    #endregion
}
