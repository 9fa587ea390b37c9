/*
 * Sets up and drives one level marker on the world map. It resolves a required regular level ID
 * and an optional challenge level ID into LevelData from LevelDataManager. It then decides which
 * of the two is currently active and builds the marker's visuals from that: the name label, the
 * in-progress label, the home star, the challenge trophy, the death overlay and particles. Init
 * must run before anything else, because every later step reads ActiveLevelData. If the IDs fail
 * validation, Init destroys the GameObject and stops. Other map code later calls
 * UpdateElementVisibility, OnClick and the visibility queries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using BrataRen.MergeDragons;

public class WorldMapLocation : MonoBehaviour
{
	[Space(10.0f)]
	[Header("--- Version 1.0+ Nodes ---")]
	[Space(10.0f)]
	public string						m_levelID;
	/// <summary>
	/// An empty string means the marker has no challenge; HasChallengeLevel compares against
	/// string.Empty.
	/// </summary>
	public string						m_challengeLevelID;
	/// <summary>
	/// Parent for the spawned trophy. When it is null, SetupChallengeLevel creates no trophy and
	/// MainIcon stays visible.
	/// </summary>
	public GameObject					m_challengeIconLocator;

	public GameObject					MainIcon;
	public Localization_TextObjectToggler TextToggler_LevelName;
	public Localization_TextObjectToggler TextToggler_InProgressIndicator;

	[Space(10.0f)]
	[Header("--- Camp Version 1.0 Only ---")]
	[Space(10.0f)]
	public GameObject					BigHomeStar;
	public UILabel						BigHomeStar_StarCount;

	[Space(10.0f)]
	[Header("--- Version 2.0 Nodes ---")]
	[Space(10.0f)]
	public GameObject					Sprite_NotComplete;
	public GameObject					Sprite_Complete;
	public GameObject					Sprite_NodeDecor;
	public Transform					Locator_InProgressText;
	GameObjectTouchScale				m_touchScaler;


	[HideInInspector]
	public List<WorldMapLocation>		m_unlockList = new List<WorldMapLocation>();

	/// <summary>
	/// Filled by Init_LevelIDs from LevelDataManager.LevelData.
	/// </summary>
	public LevelData					m_regularLevelData;
	public LevelData					m_challengeLevelData;

	/// <summary>
	/// Death overlay added to MainIcon; null means the icon currently shows no death.
	/// </summary>
	Component_FilledWithDeath			m_death;



	/// <summary>
	/// Under version 2, the challenge stays active until it has been won three times: TimesWon 2
	/// gives m_challengeLevelID, TimesWon 3 gives m_levelID. Without version 2, the challenge stays
	/// active only until its first completion.
	/// </summary>
	public string						ActiveLevelID
	{
		get
		{
			// Test mode picks the challenge whenever one exists, ignoring both the config flag and
			// progress.
			if (ConsoleCommands.TEST_CHALLENGES_MODE_ENABLED && this.HasChallengeLevel)
				return this.m_challengeLevelID;

			if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && this.HasChallengeLevel)
			{
				if (MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE && this.m_challengeLevelData.TimesWon < 3)
					return this.m_challengeLevelID;

				if (!MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE && !this.m_challengeLevelData.EverCompleted)
					return this.m_challengeLevelID;
			}

			return this.m_levelID;
		}
	}

	/// <summary>
	/// Applies the same challenge rules as ActiveLevelID but without the test-mode branch, and also
	/// requires loaded challenge data.
	/// </summary>
	public LevelData					ActiveLevelData
	{
		get
		{
			if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && this.HasChallengeLevel && this.m_challengeLevelData != null)
			{
				if (MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE && this.m_challengeLevelData.TimesWon < 3)
					return this.m_challengeLevelData;

				if (!MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE && !this.m_challengeLevelData.EverCompleted)
					return this.m_challengeLevelData;
			}

			return this.m_regularLevelData;
		}
	}

	/// <summary>
	/// Recomputed on every read from current completion state.
	/// </summary>
	public bool							Unlocked		{ get { return IsUnlocked(); } }
	public bool							Locked			{ get { return !Unlocked; } }

	public bool							IsSecret		{ get { return ActiveLevelData.IsSecret; } }
	public bool							HasRegularLevel { get { return m_levelID != string.Empty; } }
	public bool							HasChallengeLevel { get { return m_challengeLevelID != string.Empty; } }
	public bool							IsCamp			{ get { return this.ActiveLevelData != null && this.ActiveLevelData.IsAHomeArea; } }


	//---------------------------------------------------------
	[HideInInspector]
	public Vector3							m_originalPosition;
	/// <summary>
	/// Set by Init_ImmuneToDeath; while true, UpdateDeadState and TryMakeDead do nothing.
	/// </summary>
	[HideInInspector]
	public bool								ImmuneToDeath;
	//---------------------------------------------------------


	public void Init()
	{
		// On failure the GameObject has already been scheduled for destruction, so setup must stop
		// here.
		bool levelIDsInitSuccess = Init_LevelIDs();
		if (!levelIDsInitSuccess)
			return;

		Init_ImmuneToDeath();

		// Captured before any tween or scaling changes the transform.
		m_originalPosition = transform.position;
		m_originalScale = transform.localScale;
		m_starSet = GetComponentInChildren<Component_MapStarSet>();
		m_touchScaler = GetComponentInChildren<GameObjectTouchScale>();

		Init_InProgressText();

		// Text comes from the active level's map loc key and chain number; secret levels hide the
		// label.
		TextToggler_LevelName.SetText_ByLocKey(ActiveLevelData.M_LocKey_OnMap, string.Empty, string.Empty, ActiveLevelData.LevelChainNumberString);
		TextToggler_LevelName.m_pollForLanguageUpdate = true;
		TextToggler_LevelName.gameObject.SetActive(!IsSecret);

		UpdateBigHomeStar();
		SetupChallengeLevel();
		UpdateElementVisibility();

		// Registers the regular ID even when a challenge is the active level.
		LorraVex.GetLevelTestToolService().SetLevelIsOnWorldMap(m_levelID);

		// Visuals are configured first, so a marker that is hidden now is already complete if it
		// is shown later.
		if (!ShouldBeVisible())
		{
			gameObject.SetActive(false);
			return;
		}
	}

	/// <summary>
	/// The in-progress label shows only when a save file exists for the active level ID; home areas
	/// skip the label entirely.
	/// </summary>
	void Init_InProgressText()
	{
		if (ActiveLevelData.IsAHomeArea)
			return;

		Localization_TextObjectToggler		toggler = null;
		bool								activate = Level.LevelSaveFileExists(this.ActiveLevelID);

		if (TextToggler_InProgressIndicator != null)
		{
			toggler = TextToggler_InProgressIndicator;
			toggler.gameObject.SetActive(activate);
		}

		// Text is set only when the label was just activated.
		if (toggler != null && toggler.gameObject.activeSelf)
		{
			toggler.SetText_ByLocKey("Script/Level_InProgressLabel");
			toggler.m_pollForLanguageUpdate = true;
		}
	}

	public bool ShouldBeVisible()
	{
		return Unlocked || DEBUG.UnlockAllLevels;
	}

	/// <summary>
	/// Returns true only when all referenced level data is loaded. An empty regular ID, an unknown
	/// regular ID or an unknown challenge ID each report an error, destroy the marker and return
	/// false. Unity defers Destroy, so callers must check the result.
	/// </summary>
	bool Init_LevelIDs()
	{
		if (m_levelID == string.Empty)
		{
			if (HasChallengeLevel)
				GuiManager.ErrorMessage("There is a level marker that has no regular level ID set for it, but does have a Challenge Level ID set. Currently, this is not supported. All challenges must have a regular level ID set that they will turn into once the challenge is completed.");
			else
				GuiManager.ErrorMessage("There is a level marker that has no level ID set on it. Currently, this is not supported.");

			Destroy(gameObject);
			return false;
		}

		if (HasRegularLevel && !LevelDataManager.LevelData.ContainsKey(m_levelID))
		{
			GuiManager.ErrorMessage("Level Marker has invalid regular level ID: " + m_levelID);
			Destroy(gameObject);
			return false;
		}

		// Safe lookup, because the preceding check guarantees the key exists.
		m_regularLevelData = LevelDataManager.LevelData[m_levelID];

		if (!HasRegularLevel)
		{
			if (HasChallengeLevel)
				GuiManager.ErrorMessage("There is a level marker that has no regular level ID set for it, but does have a Challenge Level ID set. Currently, this is not supported. All challenges must have a regular level ID set that they will turn into once the challenge is completed.");
			else
				GuiManager.ErrorMessage("There is a level marker that has no level ID set on it. Currently, this is not supported.");
		}

		if (HasChallengeLevel)
		{
			if (!LevelDataManager.LevelData.ContainsKey(m_challengeLevelID))
			{
				GuiManager.ErrorMessage("Level Marker has invalid challenge level ID: " + m_challengeLevelID);
				Destroy(gameObject);
				return false;
			}

			m_challengeLevelData = LevelDataManager.LevelData[m_challengeLevelID];
		}

		return true;
	}

	/// <summary>
	/// The marker is immune to death when it has no icon, is a home area, is secret, or carries a
	/// challenge while challenges are enabled. An icon without a SpriteRenderer also forces
	/// immunity.
	/// </summary>
	void Init_ImmuneToDeath()
	{
		ImmuneToDeath = MainIcon == null ||
			ActiveLevelData.IsAHomeArea ||
			IsSecret ||
			(MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && this.HasChallengeLevel);

		if (MainIcon != null && MainIcon.GetComponent<SpriteRenderer>() == null)
		{
			GuiManager.ErrorMessage("WorldMapLocation for level [" + ActiveLevelID + "] has a MainIcon set, but it must be wrong because it has no sprite renderer.");
			ImmuneToDeath = true;
		}
	}

	/// <summary>
	/// Unlocked when the regular level starts visible, the debug flag is on, either level was ever
	/// completed, or any parent of the regular level was completed.
	/// </summary>
	public bool IsUnlocked()
	{
		if (m_regularLevelData.StartsVisible || DEBUG.UnlockAllLevels)
			return true;

		if ((m_regularLevelData != null && m_regularLevelData.EverCompleted) ||
			(m_challengeLevelData != null && m_challengeLevelData.EverCompleted))
			return true;

		if (m_regularLevelData.Parents.Exists(parent => parent.EverCompleted))
			return true;

		return false;
	}

	/// <summary>
	/// Replaces MainIcon with a trophy. Under version 2, TimesWon 1 gives Trophy_1, TimesWon 2
	/// gives Trophy_2, and 3 or more gives Complete. An uncompleted challenge gives Trophy_0,
	/// unless the level is secret; then nothing changes.
	/// </summary>
	void SetupChallengeLevel()
	{
		if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && HasChallengeLevel && m_challengeIconLocator != null)
		{
			GameObject					trophyObj;
			if (this.m_challengeLevelData.EverCompleted)
			{
				if (MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE)
				{
					if (m_challengeLevelData.TimesWon == 1)
						trophyObj = Globals.CreateFromPrefab("ChallengeTrophy_1");
					else if (m_challengeLevelData.TimesWon == 2)
						trophyObj = Globals.CreateFromPrefab("ChallengeTrophy_2");
					else
						trophyObj = Globals.CreateFromPrefab("ChallengeTrophy_Complete");
				}
				else
					trophyObj = Globals.CreateFromPrefab("ChallengeTrophy_Complete");
			}
			else
			{
				if (this.IsSecret)
					return;
				trophyObj = Globals.CreateFromPrefab("ChallengeTrophy_0");
			}

			// Zeroed local position and unit scale pin the trophy onto the locator.
			trophyObj.transform.parent = m_challengeIconLocator.transform;
			trophyObj.transform.localPosition = Vector3.zero;
			trophyObj.transform.localScale = Vector3.one;
			MainIcon.SetActive(false);


			UIButton					button = this.GetComponentInChildren<UIButton>();
			if (button != null)
			{
				UIButtonScale				scaler = button.gameObject.GetComponent<UIButtonScale>();
				if (scaler != null)
				{
					// Makes the button's press-scale animate the visible trophy instead of the
					// hidden icon.
					scaler.tweenTarget = trophyObj.transform;
				}
			}
		}
	}

	public void HideInProgressText()
	{
		if (TextToggler_InProgressIndicator != null)
			TextToggler_InProgressIndicator.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the star when the home stats report fewer than one star; otherwise writes the count
	/// into the label.
	/// </summary>
	void UpdateBigHomeStar()
	{
		if (BigHomeStar == null)
			return;

		int numStars = 0;
		if (ActiveLevelData.HomeStats != null)
			numStars = ActiveLevelData.HomeStats.m_starsEarned; 

		if (numStars < 1)
		{
			BigHomeStar.SetActive(false);
		}
		else
		{
			BigHomeStar_StarCount.text = numStars.ToString();
		}
	}




	//---------------------------------------------------------
	//
	// SCALING
	//

	const float k_lockedLevelScaleFactor = 0.66f;
	/// <summary>
	/// Recorded in Init.
	/// </summary>
	Vector3					m_originalScale;
	bool					m_isUsingLockedScale = false;

	/// <summary>
	/// Found among children in Init; may be null.
	/// </summary>
	Component_MapStarSet	m_starSet;
	GameObject				m_v2NextNodeVFX;
	//
	//
	//---------------------------------------------------------



	public void OnClick()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "115");

		// Passes the active ID, so tapping opens the challenge while it is still active.
		Singleton<WorldMapManager>.Instance.LevelClicked(this.ActiveLevelID);
		Tween.PunchScale(gameObject, "LevelTapped", 1.5f, 0.3f);
	}

	/// <summary>
	/// Refreshes the death overlay first, then the star set if one exists.
	/// </summary>
	public void UpdateElementVisibility()
	{
		UpdateDeadState();

		if(m_starSet != null)
			m_starSet.UpdateVisibility();
	}

	/// <summary>
	/// Moves the overlay to the level's current dead level. With no overlay and a target of 2, it
	/// adds one. With an overlay at 2 and a target of 2, it does nothing. From 2 to 0 it removes
	/// the overlay. From 2 to 3 it removes the overlay and adds a new one at 3.
	/// </summary>
	public void UpdateDeadState()
	{
		if (ImmuneToDeath)
			return;

		int deadLevel = ActiveLevelData.GetMapLocationDeadLevel();

		// nothing todo!
		if (deadLevel <= 0 && m_death == null)
			return;

		// nothing to do!
		if (m_death != null && deadLevel == m_death.DeadLevel.Level)
			return;

		if (m_death == null)
			TryMakeDead(deadLevel);
		else if (deadLevel <= 0)
			RemoveDeathIfPresent();
		else
		{
			RemoveDeathIfPresent();
			TryMakeDead(deadLevel);
		}
	}

	void TryMakeDead(int targetDeadLevel)
	{
		if (ImmuneToDeath)
			return;

		if (targetDeadLevel <= 0)
			return;

		// MainIcon is non-null here, because a null icon makes the marker immune.
		m_death = MainIcon.AddComponent<Component_FilledWithDeath>();
		m_death.InitDeadLevel(targetDeadLevel, MainIcon, false);

		TryAddDeathParticles(targetDeadLevel);
	}

	/// <summary>
	/// Clears the reference so the next UpdateDeadState sees no overlay.
	/// </summary>
	void RemoveDeathIfPresent()
	{
		if (m_death == null)
			return;

		m_death.RemoveAllDeathComponents();
		m_death = null;
	}

	void TryAddDeathParticles(int deadLevel)
	{
		if (IsSecret)
			return;

		// Particles spawn only at the highest dead level: if LowToHighDeadLevels has three
		// entries, only level 3 spawns them.
		if (deadLevel == Component_FilledWithDeath.LowToHighDeadLevels.Count)
		{
			GameObject		particleObj = Globals.CreateFromPrefab("Particles_DeadLevel");
			particleObj.transform.position = transform.position;
			particleObj.transform.parent = transform;
		}
	}


	/// <summary>
	/// Spawns the unlock particles at the marker, parents them to it, then shifts them one unit
	/// lower on z.
	/// </summary>
	public void AddNewlyCompletedParticles()
	{
		string				prefabName = "ParticleRoot_MapLoc_Unlocked";
		GameObject			particleObj = Globals.CreateFromPrefab(prefabName);
		particleObj.transform.position = transform.position;
		particleObj.transform.parent = transform;
		particleObj.transform.position = new Vector3(particleObj.transform.position.x, particleObj.transform.position.y, particleObj.transform.position.z - 1);
	}

	/// <summary>
	/// True once the challenge (when challenges are enabled) or the regular level has been
	/// completed.
	/// </summary>
	public bool ShouldActivateChildrenOnMap()	
	{ 
		if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && HasChallengeLevel && this.m_challengeLevelData.EverCompleted)
			return true;

		if (HasRegularLevel && this.m_regularLevelData.EverCompleted)
			return true;

		return false;
	}

	/// <summary>
	/// With challenges enabled and present, only the challenge's flag counts and the regular
	/// level's flag is ignored.
	/// </summary>
	public bool StartsVisibleOnMap()
	{
		if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && HasChallengeLevel)
			return this.m_challengeLevelData.StartsVisible;
		else
			return this.m_regularLevelData.StartsVisible;
	}

    /// <summary>
    /// Shows exactly one of the two sprites; both must be assigned.
    /// </summary>
    public void ToggleLockedState(bool isLocked)
    {
        Sprite_NotComplete.SetActive(isLocked);
        Sprite_Complete.SetActive(!isLocked);
    }
}
