/*
 * Runs the tab that suggests friends and lets the player search for one by tag. Refresh asks the
 * friend service for suggestions, and Init builds one scroll row per user with a camp name. One
 * extra reused row shows a tag search result. SetScrollViewState is the single switch for what is
 * visible: the suggestion rows, the search row, spinner, error, not-found or come-back-soon views.
 * While enabled, one coroutine re-fetches suggestions when the service's cache expires or updates
 * the countdown label, and another checks every minute whether all suggestion rows are gone.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_FindFriendsTab : MonoBehaviour
{
	public UILabel MyTagLabel;
	public UIScrollView ScrollView;
	public UILabel RefreshLabel;
	public GameObject SuggestedFriendsLabel;
	public GameObject SearchResultsLabel;
	public GameObject FriendNotFoundLabel;
	public GameObject ComebackSoonContainer;
	public GameObject Spinner;
	public GameObject ErrorMessage;

	private Component_NGUI_FriendScrollItem InvitedFriendScrollItem;
	private List<Component_NGUI_FriendScrollItem> _friendScrollItems=new List<Component_NGUI_FriendScrollItem>();
	private readonly List<GGUserModel> _potentialFriends = new List<GGUserModel>();

	public UIInput FriendTagInput;
	public Component_NGUI_FriendScrollItem FriendScrollItemPrefab;

	/// <summary>
	/// Set when a camp visit starts and cleared only by the visit's failure callback; while set,
	/// further visit clicks are ignored.
	/// </summary>
	bool _campVisitPending=false;

	Coroutine _displayCoroutine;
	Coroutine _depletedCoroutine;

	private void Awake()
	{
		SetScrollViewState (ScrollViewState.None);
		FriendTagInput.characterLimit = 16;
	}

	private void OnEnable()
	{
		Refresh (); 
				
		_displayCoroutine = StartCoroutine (RefreshDisplayTimeCoroutine ());
		_depletedCoroutine = StartCoroutine (RefreshCheckForDepletedFriends ());
	}

	private void OnDisable()
	{
		// Both coroutines are started in OnEnable, so the handles are set whenever this runs.
		StopCoroutine (_displayCoroutine);
		StopCoroutine (_depletedCoroutine);
	}

	public void Refresh()
	{
		DestroyAllScrollItems ();
		SetScrollViewState (ScrollViewState.Spinner);

		MyTagLabel.text = LorraVex.GetFriendService ().GetMyUserModel ().Tag;
		LorraVex.GetFriendService ().GetFindFriendsList (5, i_findFriendList =>
		{
			// A null list is treated as empty, which ends in the come-back-soon view.
			Init(i_findFriendList == null ? new GGUserModel[0] : i_findFriendList.ToArray());

		}, ShowErrorMessage);
	}

	private void ShowErrorMessage()
	{
		SetScrollViewState (ScrollViewState.Error);
	}

	private void Init(GGUserModel[] potentialFriends)
	{
		if (FriendScrollItemPrefab == null)
		{
			return;
		}

		_potentialFriends.Clear ();
		_potentialFriends.AddRange(potentialFriends);

		DestroyAllScrollItems ();

		for (int i = 0; i < _potentialFriends.Count; i++)
		{
			GGUserModel user = _potentialFriends [i];
			// Users without a camp name get no row but stay in _potentialFriends, so they still
			// count when choosing the come-back-soon view.
			if (string.IsNullOrEmpty (user.CampName))
			{
				continue;
			}

			Component_NGUI_FriendScrollItem friendScrollItem = Instantiate (FriendScrollItemPrefab);
			friendScrollItem.gameObject.transform.parent = ScrollView.transform;
			friendScrollItem.transform.localScale = 1f * Vector3.one;
			// Rows are placed 152 units apart from y 160 down, so index 2 sits at -144;
			// LayoutScrollItems then closes the gaps left by skipped users.
			friendScrollItem.transform.localPosition = new Vector3 (0f, 160 - (i * 152), 0f);
			friendScrollItem.Init (user, LorraVex.GetFriendService().HasInviteBeenSent (user), OnVisitClicked, addUser =>
			{
				// friendScrollItem is declared inside the loop, so each row's callback removes its
				// own row.
				OnAddClicked(addUser, friendScrollItem);

			}, OnReportClicked);

			_friendScrollItems.Add (friendScrollItem);
		}

		EnsureInvitedFriendScrollItem ();
		// The search row is hidden until a search succeeds.
		InvitedFriendScrollItem.gameObject.SetActive (false);

		LayoutScrollItems();

		SetRefreshTime ();
	}

	private void EnsureInvitedFriendScrollItem()
	{
		if (InvitedFriendScrollItem != null)
		{
			return;
		}

		InvitedFriendScrollItem = Instantiate (FriendScrollItemPrefab);
		InvitedFriendScrollItem.gameObject.transform.parent = ScrollView.transform;
		InvitedFriendScrollItem.transform.localPosition = new Vector3(0f, 155f, 0f);
		InvitedFriendScrollItem.transform.localScale = 1f * Vector3.one;
	}

	private void LayoutScrollItems(bool tweenIntoPosition = false)
	{
		for (int i = 0; i < _friendScrollItems.Count; i++)
		{
			Component_NGUI_FriendScrollItem ChangeCampCharacter = _friendScrollItems [i];
			ChangeCampCharacter.gameObject.transform.parent = ScrollView.transform;
			ChangeCampCharacter.transform.localScale = 1f * Vector3.one;

			if (tweenIntoPosition)
			{
				// Used after a removal, so the remaining rows slide up over 0.2 seconds instead of
				// jumping.
				LeanTween.moveLocal (ChangeCampCharacter.gameObject, new Vector3 (0f, 160 - i * 152, 0f), .2f).setEaseInOutQuad ();
			}
			else
			{
				ChangeCampCharacter.transform.localPosition = new Vector3 (0f, 160 - i * 152, 0f);
			}
		}

		if (_potentialFriends.Count == 0)
		{
			SetScrollViewState (ScrollViewState.ComeBackSoon);
		}
		else
		{
			SetScrollViewState (ScrollViewState.Normal);
		}
	}

	public void OnSearchFieldChanged()
	{
		AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_TextEntryCharacter);
	}

	public void OnSearchClicked()
	{
		// The tag is normalised, so " ab 12c " is searched as "AB12C"; an empty result sends no
		// request.
		string searchString = FriendTagInput.value.Trim().Replace (" ", string.Empty).Replace ("\n", string.Empty).ToUpper();
		if (string.IsNullOrEmpty (searchString))
		{
			return;
		}

		SetScrollViewState (ScrollViewState.Spinner);

		LorraVex.GetFriendService ().GetUserByTag (searchString, user => {

			if (user != null)
			{
				EnsureInvitedFriendScrollItem ();
				if (user.Tag == LorraVex.GetFriendService().GetMyUserModel().Tag)
				{
					// The player's own tag gets a row with no visit, add or report actions.
					InvitedFriendScrollItem.Init (user);
				}
				else
				{
					InvitedFriendScrollItem.Init (user, LorraVex.GetFriendService ().HasInviteBeenSent (user), OnVisitClicked, OnFriendAdded, OnReportClicked);
				}
				SetScrollViewState (ScrollViewState.InvitedFriend);
				AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_SearchTriggered);
			}
			else
			{
				SetScrollViewState (ScrollViewState.FriendNotFound);
			}
		}, () => SetScrollViewState(ScrollViewState.FriendNotFound));
	}

	public void OnClearClicked()
	{
		SetScrollViewState(_potentialFriends.Count ==0 ? ScrollViewState.ComeBackSoon : ScrollViewState.Normal);
		FriendTagInput.value = string.Empty;
		ScrollView.ResetPosition ();
		AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_Search_X);
	}

	private void SetNormalScrollItemsActive(bool isActive)
	{
		foreach (Component_NGUI_FriendScrollItem ChangeCampCharacter in _friendScrollItems)
		{
			if (ChangeCampCharacter != null)
			{
				ChangeCampCharacter.gameObject.SetActive (isActive);
			}
		}
	}

	private void SetInvitedFriendScrollItemActive(bool isActive)
	{
		if (InvitedFriendScrollItem != null)
		{
			InvitedFriendScrollItem.gameObject.SetActive (isActive);
		}
	}

	private void OnFriendAdded(GGUserModel i_friend)
	{
		// Used for the search row; unlike OnAddClicked it removes nothing from the suggestion
		// list.
		LorraVex.GetFriendService ().InviteFriend (i_friend, "INGAME", model =>
		{
			AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_AddFriend);
			GGAnalyticsHelper.SendFriendsEvent("add_friend", i_friend.ServogramId,i_friend.Tag);

		}, GGFriendUtils.ShowGenericError);
	}

	private void OnReportClicked(GGUserModel model)
	{
		GGFriendUtils.ShowBlockOrReportUserPopup (model, GGFriendUtils.GetDefaultBlockAction (model));
	}

	private void OnVisitClicked(GGUserModel user){
				
		if (_campVisitPending) 
			return;

		if (!GGFriendUtils.IsConnectionActive ()) 
		{
			ShowErrorMessage ();
			return;
		}

		_campVisitPending = true;

		LorraVex.GetFriendService ().VisitCamp (user, () => { }, () => {
	
			PopupManager.Show (ModalGeneric1ButtonDefinition.Presets.Simple1Button (ScriptLocalization.Dialogs.Friend_NoCamp_Error_Title,
				ScriptLocalization.Dialogs.Friend_NoCamp_Error,
				ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);	
			_campVisitPending = false;
		});

	}

	private void OnAddClicked(GGUserModel i_user, Component_NGUI_FriendScrollItem friendScrollItem)
	{
		LorraVex.GetFriendService().InviteFriend(i_user, "INGAME", model =>
		{	
			AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_AddFriend);

			// The row and its user are removed only after the invite succeeds.
			RemoveItem (friendScrollItem);
			RemovePotentialFriend (i_user);

			SetScrollViewState (_potentialFriends.Count == 0 ? ScrollViewState.ComeBackSoon : ScrollViewState.Normal);
			GGAnalyticsHelper.SendFriendsEvent("add_friend", i_user.ServogramId,i_user.Tag);
		}, GGFriendUtils.ShowGenericError);
	}

	private void CheckForFindFriendListDepleted()
	{
		if (_friendScrollItems.Count == 0)
		{
			return;
		}

		int counter = 0;
		foreach (Component_NGUI_FriendScrollItem friendScrollItem in _friendScrollItems)
		{
			if (friendScrollItem.gameObject.activeSelf)
			{
				counter++;
			}
		}

		// All rows hidden while no search view is showing means the list is used up;
		// SearchResultsLabel is shown in every state but Normal.
		if (counter == 0 && !(SearchResultsLabel != null && SearchResultsLabel.activeSelf))
		{
			SetScrollViewState (ScrollViewState.ComeBackSoon);
		}
	}

	private IEnumerator RefreshDisplayTimeCoroutine()
	{
		while (true)
		{
			if (LorraVex.GetFriendService ().IsSuggestionsCacheExpired ())
			{
				// Refresh replaces every row and shows the spinner until the new list arrives.
				Refresh ();
			}
			else
			{
				SetRefreshTime ();
			}
			yield return new WaitForSeconds (1f);
		}
	}

	private IEnumerator RefreshCheckForDepletedFriends()
	{
		while (true)
		{
			CheckForFindFriendListDepleted ();
			yield return new WaitForSeconds (60f);
		}
	}

	private void SetRefreshTime()
	{
		RefreshLabel.text = string.Format (ScriptLocalization.Script.Friend_List_Refresh, LorraVex.GetFriendService ().GetFormattedFindFriendsCooldown ());
	}

	private enum ScrollViewState
	{
		None,
		Normal,
		Spinner,
		FriendNotFound,
		InvitedFriend,
		ComeBackSoon,
		Error,
	}

	private void SetScrollViewState(ScrollViewState state)
	{
		// The search row and the suggestion rows are never shown together; suggestion rows appear
		// only in Normal.
		if(state != ScrollViewState.InvitedFriend){
			SetInvitedFriendScrollItemActive (false);
			SetNormalScrollItemsActive (state == ScrollViewState.Normal);
		}else{
			SetNormalScrollItemsActive (false);
			SetInvitedFriendScrollItemActive (true);
		}


		if (SuggestedFriendsLabel != null)
		{
			SuggestedFriendsLabel.SetActive (state == ScrollViewState.Normal);
		}

		if (RefreshLabel != null)
		{
			RefreshLabel.gameObject.SetActive (state == ScrollViewState.Normal || state == ScrollViewState.ComeBackSoon);
		}

		if (SearchResultsLabel != null)
		{
			// The label is shown in every state but Normal, including None, Spinner and Error.
			SearchResultsLabel.SetActive (state != ScrollViewState.Normal);
		}

		if (Spinner != null)
		{
			Spinner.SetActive (state == ScrollViewState.Spinner);
		}

		if (FriendNotFoundLabel != null)
		{
			FriendNotFoundLabel.SetActive (state == ScrollViewState.FriendNotFound);
		}

		if (ComebackSoonContainer != null)
		{
			ComebackSoonContainer.SetActive (state == ScrollViewState.ComeBackSoon);
		}

		if (ErrorMessage != null)
		{
			ErrorMessage.SetActive (state == ScrollViewState.Error);
		}

		if (ScrollView != null)
		{
			ScrollView.ResetPosition ();
		}
	}

	private void RemoveItem(Component_NGUI_FriendScrollItem scrollItem)
	{
		// Removed from the list at once, so the relayout after the slide leaves its slot out.
		_friendScrollItems.Remove (scrollItem);

		// The row slides 1600 units left over 0.2 seconds, then is destroyed and the remaining
		// rows move up.
		LeanTween.moveLocalX (scrollItem.gameObject, -1600f, .2f).setEaseInOutQuad ().setOnComplete (() =>
		{
			Destroy (scrollItem.gameObject);
			LayoutScrollItems (true);
		});
	}

	private void RemovePotentialFriend(GGUserModel user)
	{
		for (int i = 0; i < _potentialFriends.Count; i++)
		{
			if (user.Id == _potentialFriends [i].Id)
			{
				// Matches by Id and removes only the first match.
				_potentialFriends.RemoveAt (i);
				break;
			}
		}
	}

	private void DestroyAllScrollItems()
	{
		foreach (Component_NGUI_FriendScrollItem ChangeCampCharacter in _friendScrollItems)
		{
			// Rows already destroyed compare equal to null and are skipped; the search row is not
			// in this list and is kept.
			if (ChangeCampCharacter != null)
			{
				Destroy (ChangeCampCharacter.gameObject);
			}
		}
		_friendScrollItems.Clear ();
	}
}
