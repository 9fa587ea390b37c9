/*
 * Drives the dialog for editing the camp name and profile picture. InitFromDefinition fills the
 * name field from the player's user model, sets up ten bundled portraits and highlights the
 * current one. Clicks on portraits come back through OnProfilePicChanged, which moves the
 * highlight and records the chosen name in _pictureUrl. Saving checks the name, sends it with the
 * picture to the friend service, and on success shows a confirmation, logs analytics and uploads
 * the player's stats.
 */
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using Mono.Data.Sqlite;

public class Component_NGUI_EditCampProfile : MonoBehaviour, IModalDialog {
	
	public UIInput CampNameInput;
	public Component_NGUI_CampProfilePic[] ProfilePics;
	public GameObject ChangeLaterReminder;
	public GameObject CloseButton;

	private Dictionary<string, Component_NGUI_CampProfilePic> urlToPictureDictionary;
	private string _pictureUrl;
	private Component_NGUI_UITransition _transition;

	private void OnEnable()
	{
		_transition = GetComponent<Component_NGUI_UITransition> ();
	}

	public void InitFromDefinition (ModalDialogDefinition definition)
	{

		ISocialModuleFriendService friendService = LorraVex.GetFriendService ();
		GGUserModel.Player player = friendService != null ? friendService.GetMyUserModel () : null;

		// With no friend service or no user model, the method returns before any field or portrait
		// is set up.
		if (player == null)
		{
			return;
		}

		string campName = player.CampName;
		List<string> pictureUrls = null;
		string profilePicUrl = player.ProfilePicUrl;

		// On first creation the close button is hidden and a reminder is shown, so the dialog can
		// only be left by saving.
		bool isInitialProfileCreation = !friendService.HasCampProfileBeenSet ();
				
		CampNameInput.defaultText = campName;
		CampNameInput.value = campName;
		CampNameInput.characterLimit = 16;

		if (string.IsNullOrEmpty (campName))
		{
			// The upper bound is exclusive, so the tag always has four digits, giving for example
			// "<default name> #4821".
			int randomTag = Random.Range (1000, 10000);
			CampNameInput.defaultText = string.Format ("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, randomTag);
			CampNameInput.value=string.Format ("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, randomTag);
		}

		urlToPictureDictionary = new Dictionary<string,Component_NGUI_CampProfilePic> ();
		if (pictureUrls == null)
		{
			pictureUrls = new List<string> ();
			for (int i = 0; i < 10; i++)
			{
				pictureUrls.Add(string.Format ("Profile_picture_{0}", i+1));
			}
		}


		for (int i = 0; i < pictureUrls.Count; i++)
		{
			// ProfilePics needs at least as many entries as pictureUrls, and the names must be
			// unique or Add throws.
			urlToPictureDictionary.Add (pictureUrls [i], ProfilePics [i]);


			ProfilePics [i].Init (pictureUrls[i], OnProfilePicChanged);
			ProfilePics [i].SetIsActive (false);
				
		}
				
		if(!pictureUrls.Contains (profilePicUrl))
		{
			// An unknown or empty current picture falls back to the first portrait, so the
			// highlight lookup below always finds a key.
			profilePicUrl = pictureUrls[0];
		}

		urlToPictureDictionary [profilePicUrl].SetIsActive (true);
		ChangeLaterReminder.SetActive (isInitialProfileCreation);
		CloseButton.SetActive (!isInitialProfileCreation);
	        
		_pictureUrl = profilePicUrl;
	}

	public void OnCampNameInputChange()
	{
		AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_TextEntryCharacter);
	}
		
	// CALLBACKS
	public void OnProfilePicChanged(string pictureUrl)
	{
		if(pictureUrl != _pictureUrl){
			AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_Profile_SelectPortrait);
	        // Relies on _pictureUrl already being a key, which InitFromDefinition ensures before
	        // any click can arrive.
	        urlToPictureDictionary [_pictureUrl].SetIsActive (false);
			_pictureUrl = pictureUrl;
	        urlToPictureDictionary [_pictureUrl].SetIsActive (true);
		}
	}

	public void OnCampProfileSaveClicked()
	{
		// Surrounding whitespace and line breaks are dropped before checking and saving.
		string newCampName = CampNameInput.value.Trim().Replace("\n", string.Empty);
		if (!IsValidCampName(newCampName))
		{
			AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_Profile_ProfanityFound);
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Setting_Edit_Profile_Title, ScriptLocalization.Script.String_Not_Valid, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
			return;
		}

		LorraVex.GetFriendService().SetProfileInfo(newCampName, _pictureUrl, _setProfileInfoSuccessHandler, _setProfileInfoErrorHandler);
	}

	private bool IsValidCampName(string newCampName)
	{
		if (string.IsNullOrEmpty (newCampName))
		{
			return false;
		}
		
		// Only letters, digits, punctuation and whitespace are allowed, so a symbol such as '$' or
		// '+' rejects the name.
		if (newCampName.ToCharArray().Any(c => !char.IsLetterOrDigit(c) && !char.IsPunctuation(c) && !char.IsWhiteSpace(c)))
		{
			return false;
		}

		// Spaces, dots and underscores are removed first, so "b.a_d" is checked as "bad".
		if (ProfanityCheck.IsProfane (newCampName.Replace (" ", string.Empty).Replace (".", string.Empty).Replace ("_", string.Empty)))
		{
			return false;
		}
			
		// Names that look like web addresses are rejected.
		if (newCampName.StartsWith ("www.") || newCampName.Contains ("://") || newCampName.EndsWith (".com"))
		{
			return false;
		}

		return true;
	}

	private string GetBestLevelId()
	{
		if (Game.InWorld && WorldMapManager.Exists)
		{
			// While in the world map the live highest unlocked level is used; otherwise the value
			// stored in the user model.
			return WorldMapManager.Instance.GetHighestUnlockedLevel ().m_levelID;
		}
		else
		{
			return LorraVex.GetFriendService ().GetMyUserModel ().BestLevelId;
		}
	}

	private int GetCampScore(){

		if(Game.InAHomeArea){
			// In a home area the live level score is used; otherwise the saved home stats, or 0 if
			// they are null.
			return Game.Instance.CurrentLevel.Points;
		}else if(LevelDataManager.LevelData.ContainsKey("Level_Home")){
			return LevelDataManager.LevelData["Level_Home"].HomeStats?.m_runningScore ?? 0;
		}
		GuiManager.ErrorMessage("Could not find level with ID: Level_Home");
		return 0;
	}

	//ERROR HANDLERS
	private void _setProfileInfoSuccessHandler(){
				
		// The confirmation replaces this dialog's popups and closes the dialog when OK is pressed.
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Setting_Edit_Profile_Title,
					string.Format(ScriptLocalization.Script.Settings_Change_Confirmation, LorraVex.GetFriendService().GetMyUserModel().CampName),
					ScriptLocalization.Script.Button_Okay, true,
					OnExitClicked), PopupAdditionMode.REPLACE);

		GGAnalyticsHelper.SendProfileEvent(CampNameInput.value);
		AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_Profile_Save);

		// The stats upload passes empty callbacks, so its result is not acted on here.
		LorraVex.GetFriendService().SetUserStats(DrawnObject.GetCampDragonPower(), LevelDataManager.TotalHomeStarsEarned, GetCampScore(), Monster.GetTotalDragonsDiscovered(), GetBestLevelId(), () => { }, () => { });
	}

	private void _setProfileInfoErrorHandler(){
		GGFriendUtils.ShowGenericErrorWithMode(PopupAdditionMode.REPLACE);
	}

	public void OnExitClicked()
	{
		AudioManager.PlayDialogClosedSound ();
		Hide();	
	}

	private void Hide()
	{
		// Without a transition component the dialog does not hide.
		if (_transition != null)
		{
			_transition.Hide();
		}
	}
}
