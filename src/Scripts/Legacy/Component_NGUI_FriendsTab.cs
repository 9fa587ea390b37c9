/*
 * Shows the player's friend list as rows in an NGUI scroll view and handles gifting, camp visits,
 * hiding, blocking and reporting from those rows. Refresh shows a spinner and requests NPCs, then
 * the friend lists. It merges them, sorts them and builds one scroll item per user, and a failure
 * at either stage shows the error message. _friends and _friendScrollItems are kept in the same
 * order, and LayoutScrollItems pairs them by index. Edit mode swaps which panels are visible and
 * which users appear. While the component is enabled, a coroutine refreshes the gift count and
 * cooldown labels every second.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Component_NGUI_FriendsTab : MonoBehaviour
{
	public Transform ScrollViewParent;
	public UILabel FriendCountLabel;

	public UILabel GiftsLeftLabel;

	public UILabel GiftsCooldownLabel;

	public UIScrollView ScrollView;

	public GameObject GiftContainer;

	public GameObject EditLabel;

	public GameObject LowerPanel;

	public GameObject SaveButton;

	public Component_NGUI_FriendScrollItem FriendScrollItemPrefab;

	public GameObject Spinner;

	public GameObject ErrorMessage;

	/// <summary>
	/// Item i displays _friends[i]; both lists are rebuilt together in OnFriendsLoaded.
	/// </summary>
	private readonly List<Component_NGUI_FriendScrollItem> _friendScrollItems = new List<Component_NGUI_FriendScrollItem>();

	private readonly List<GGUserModel> _friends = new List<GGUserModel>();

	/// <summary>
	/// NPC entries from the first request, held until the friend list arrives and is merged in.
	/// </summary>
	private readonly List<GGUserModel.Friend> _npcs = new List<GGUserModel.Friend>();

	private bool _inEditMode;

	/// <summary>
	/// Set before a visit request so further clicks are ignored; only the failure callback clears
	/// it.
	/// </summary>
	private bool _campVisitPending;

	private bool _areGiftsInCooldown;

	/// <summary>
	/// Blocks a second send while one is in flight; both send callbacks clear it.
	/// </summary>
	private bool _isSendingGift;

	private void Awake()
	{
		// Sets the panels for the starting non-edit mode; with empty lists, the layout only sets
		// the count label.
		RefreshIconStatus();
		GiftsLeftLabel.text = string.Empty;
		GiftsCooldownLabel.text = string.Empty;
		LayoutScrollItems();
	}

	public void Refresh()
	{
		ShowSpinner();
		// The friend request is chained from OnNPCLoaded, so NPCs are always available when
		// friends are merged.
		LorraVex.GetFriendService().GetNPCs(OnNPCLoaded, ShowErrorMessage);
	}

	private void ShowSpinner()
	{
		ErrorMessage.SetActive(false);
		Spinner.SetActive(true);
	}

	private void ShowErrorMessage()
	{
		// Clears existing rows so old entries are not left behind the error message.
		DestroyAllScrollItems();
		if (ErrorMessage != null)
		{
			ErrorMessage.SetActive(true);
		}
		if (Spinner != null)
		{
			Spinner.SetActive(false);
		}
	}

	private void OnNPCLoaded(List<GGUserModel.Friend> npcs)
	{
		_npcs.Clear();
		_npcs.AddRange(npcs);
		LorraVex.GetFriendService().GetFriendLists(OnFriendsLoaded, ShowErrorMessage);
	}

	private void OnFriendsLoaded(List<GGUserModel.Friend> friends)
	{
		_friends.Clear();
		// Example: NPCs with power 50 and friends with 80 and 20 give the order 80, 50, 20. The
		// comparer b - a sorts in descending order.
		_friends.AddRange(_npcs.Concat(friends));
		_friends.Sort((GGUserModel a, GGUserModel b) => b.DragonPower - a.DragonPower);
		// The player's own model is inserted after sorting, so it stays first whatever its power.
		_friends.Insert(0, LorraVex.GetFriendService().GetMyUserModel());

		if (Spinner != null)
			Spinner.SetActive(false);

		DestroyAllScrollItems();

		// Without a prefab, the list stays empty after the old rows are destroyed.
		if (FriendScrollItemPrefab == null)
			return;

		_friendScrollItems.Clear();
		foreach (GGUserModel user in _friends)
		{
			Component_NGUI_FriendScrollItem scrollItem = Object.Instantiate(FriendScrollItemPrefab);
			scrollItem.gameObject.transform.parent = ScrollViewParent;
			scrollItem.transform.localScale = 1f * Vector3.one;
			scrollItem.Init(user, OnGiftClicked, OnVisitClicked, OnShowHideClicked, OnBlockFriendClicked, OnReportFriendClicked);
			_friendScrollItems.Add(scrollItem);
		}

		LayoutScrollItems();
	}

	private void RefreshGiftsLeftLabel()
	{
		GiftsLeftLabel.text = LorraVex.GetFriendService().GetNumberOfGiftsLeftToSend().ToString();

		if (LorraVex.GetFriendService().IsGiftingInCooldown())
		{
			// Cleared when not in cooldown so an old countdown is not left showing.
			GiftsCooldownLabel.text = LorraVex.GetFriendService().GetFormattedGiftCooldown();
		}
		else
		{
			GiftsCooldownLabel.text = string.Empty;
		}
		
		UpdateGiftButtonStates();
	}

	private void OnEnable()
	{
		// Runs only while enabled; OnDisable stops it, and re-enabling starts a fresh loop.
		StartCoroutine(RefreshGiftingCountdown());
	}

	private void UpdateGiftButtonStates()
	{
		foreach (var item in _friendScrollItems)
		{
			item.UpdateGiftButtonState();
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private void LayoutScrollItems()
	{
		int visibleCount = 0;
		for (int i = 0; i < _friendScrollItems.Count; ++i)
		{
			Component_NGUI_FriendScrollItem scrollItem = _friendScrollItems[i];
			// Relies on both lists having the same order.
			GGUserModel user = _friends[i];

			if (user.ShouldAppear(_inEditMode))
			{
				scrollItem.gameObject.SetActive(true);
				// The first visible row sits at y=245, and each later one is 152 lower, so the
				// third is at 245-2*152 = -59. Rows that are not shown take no slot.
				scrollItem.transform.localPosition = new Vector3(0, 245 - visibleCount * 152, 0);

				GGUserModel.Friend friend = user as GGUserModel.Friend;
				// The player's own model is not a Friend, so the cast gives null and both flags
				// pass as false.
				scrollItem.SetShowHideUIActive(_inEditMode, friend?.IsHidden == true, friend?.IsBlocked == true);
				++visibleCount;
			}
			else
			{
				scrollItem.gameObject.SetActive(false);
			}
		}

		// Counts only Friend entries that are not blocked, so the player's own model is excluded
		// while NPCs and hidden friends are counted.
		FriendCountLabel.text = string.Format(ScriptLocalization.Script.Friend_Count, _friends.Count(f => f is GGUserModel.Friend && !((GGUserModel.Friend)f).IsBlocked));
	}

	private void OnEditClicked()
	{
		_inEditMode = !_inEditMode;

		Singleton<AudioManager>.Instance.Play(
			_inEditMode
				? Singleton<AudioManager>.Instance.SFX_Friend_List_EditOn
				: Singleton<AudioManager>.Instance.SFX_Friend_List_EditOff);

		// Leaving edit mode reloads from the service so saved changes show; entering only re-lays
		// out the current rows.
		if (!_inEditMode)
			Refresh();
		else
			LayoutScrollItems();

		RefreshIconStatus();
	}

	public void TurnEditModeOff()
	{
		if (_inEditMode)
			OnEditClicked();
	}

	public void OnSaveClicked()
	{
		OnEditClicked();

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ListEditSave);
		Refresh();
	}

	private void RefreshIconStatus()
	{
		GiftContainer.SetActive(!_inEditMode);
		EditLabel.SetActive(_inEditMode);
		LowerPanel.SetActive(!_inEditMode);
		SaveButton.SetActive(_inEditMode);
	}

	private void OnGiftClicked(GGUserModel user, Component_NGUI_FriendScrollItem scrollItem)
	{
		if (_isSendingGift)
			return;

		var friendService = LorraVex.GetFriendService();
		int numberOfGiftsLeftToSend = friendService.GetNumberOfGiftsLeftToSend();
		// Checked locally before any request is made.
		if (numberOfGiftsLeftToSend <= 0)
		{
			Debug.LogError("No gifts left to send!");
			GGFriendUtils.ShowGenericError();
			return;
		}

		if (friendService.HasUserBeenSentGift(user))
		{
			Debug.LogError("Already sent a gift to this user!");
			GGFriendUtils.ShowGenericError();
			return;
		}

		_isSendingGift = true;

		// The gift carries the recipient's Id and the reward id of a random gift.
		friendService.SendGiftToUser(user, new GGGiftModel(user.Id, GGGiftManager.GetRandomGift().rewardId, null), () =>
		{
			GGAnalyticsHelper.SendFriendsEvent("send_gift", user.ServogramId, user.Tag);
			RefreshGiftsLeftLabel();
			scrollItem.ShowGiftSentFX();
			_isSendingGift = false;
		}, result =>
		{
			_isSendingGift = false;
			// Only the not-friends code gets its own popup; every other code logs and shows the
			// generic error.
			if (result == (int)GiftErrorCode.SEND_GIFT_NOT_FRIENDS)
			{
				PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Friend_Cant_Send_Gift_Title, ScriptLocalization.Dialogs.Friend_Cant_Send_Gift_Desc, ScriptLocalization.Script.Button_Okay));
			}
			else
			{
				Debug.LogError("Failed to send gift, result=" + (GiftErrorCode)result);
				GGFriendUtils.ShowGenericError();
			}
		});

		// Plays when the request starts, before its outcome is known.
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SendGift);
	}

	private void OnVisitClicked(GGUserModel user)
	{
		if (_campVisitPending)
			return;

		if (!GGFriendUtils.IsConnectionActive())
		{
			GGFriendUtils.ShowGenericError();
			return;
		}

		_campVisitPending = true;
		LorraVex.GetFriendService().VisitCamp(user, () =>
		{
			return;
		}, () =>
		{
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Friend_NoCamp_Error_Title, ScriptLocalization.Dialogs.Friend_NoCamp_Error, ScriptLocalization.Script.Button_Okay));
			_campVisitPending = false;
		});
	}

	private void OnShowHideClicked(GGUserModel friend, bool isFriendHidden)
	{
		((GGUserModel.Friend)friend).IsHidden = isFriendHidden;
		LorraVex.GetFriendService().SetUserShowHideStatus(friend, isFriendHidden, () =>
		{
			var eventAction = !isFriendHidden ? "show_friend" : "hide_friend";
			GGAnalyticsHelper.SendFriendsEvent(eventAction, friend.ServogramId, friend.Tag);
		}, GGFriendUtils.ShowGenericError);
	}

	private void OnBlockFriendClicked(GGUserModel friend, bool isFriendBlocked)
	{
		// Captures friend and the requested state; it runs at once, or after confirmation in the
		// popup when reporting is enabled.
		void blockAction()
		{
			((GGUserModel.Friend)friend).IsBlocked = isFriendBlocked;

			// False picks UnblockPlayer and true picks BlockPlayer; the cast gives both branches
			// the same delegate type.
			var blockOrUnblockFunc =
				!isFriendBlocked
				? (System.Action<GGUserModel, System.Action, System.Action>)LorraVex.GetFriendService().UnblockPlayer
				: LorraVex.GetFriendService().BlockPlayer;
			blockOrUnblockFunc(friend, () =>
			{
				var eventAction = !isFriendBlocked ? "unblock_friend" : "block_friend";
				GGAnalyticsHelper.SendFriendsEvent(eventAction, friend.ServogramId, friend.Tag);
			}, GGFriendUtils.ShowGenericError);
		}

		if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
			PopupManager.Show(new ModalBlockUnBlockDefinition(isFriendBlocked, friend, blockAction));
		else
			blockAction();
	}

	private void OnReportFriendClicked(GGUserModel userModel)
	{
		GGFriendUtils.ShowBlockOrReportUserPopup(userModel, GGFriendUtils.GetDefaultBlockAction(userModel));
	}

	private IEnumerator RefreshGiftingCountdown()
	{
		// Loops until StopAllCoroutines in OnDisable ends it.
		while (true)
		{
			RefreshGiftsLeftLabel();
			yield return new WaitForSeconds(1f);
		}
	}

	private void DestroyAllScrollItems()
	{
		foreach (var item in _friendScrollItems)
		{
			// Skips entries whose objects Unity already reports as destroyed.
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		_friendScrollItems.Clear();
	}
}
