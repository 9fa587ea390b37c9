/*
 * Keeps a static registry of tutorial tips keyed by Dialog ID, builds it from rows of a
 * spreadsheet-style text database, and shows each tip page by page in whichever tip window is
 * active (level/home or world map). LoadTips reads rows in batches; a row with a Dialog ID starts
 * a new tip, and a row without one adds a page to the tip created just before it, so rows must be
 * read in order. Show checks the tutorial setting, once-only status and whether a tip window is
 * already open, may play a cinematic first, and then hands the tip to the window. Advance and
 * GoBackOnePage move between pages. Finishing the last page adds the ID to TipsShownBefore, which
 * GetSaveDataObject and InitFromSaveData move to and from SaveData_Tutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using I2.Loc;

[System.Serializable]
public class TomeTip
{
	/// <summary>
	/// Every loaded tip, keyed by Dialog ID. Init points the loader's static dictionary field at
	/// this same instance, so LoadRow fills it.
	/// </summary>
	private static UberDictionary<string, TomeTip> tipsRegular = new UberDictionary<string, TomeTip>( "Tips", "TomeTip.cs" );

	// List of all Tip IDs that have ever been shown
	public static List<string> TipsShownBefore = new List<string>();
	
	public string ID = "UNSET";

	public string m_showInWorldMapAfterLevel = string.Empty;
	/// <summary>
	/// Starts as the first row's header key. Advance and GoBackOnePage overwrite it whenever the
	/// page they land on has a non-empty header, so it holds the latest non-empty header reached
	/// while paging.
	/// </summary>
	public string m_locKey_header = string.Empty;
	public string m_cinematicsID = string.Empty;
	
	/// <summary>
	/// Page count. The constructor sets it to 1, and each AddStep increments it before building the
	/// new step, so it also serves as that step's 1-based page number.
	/// </summary>
	public int NumSteps;
	public bool AutoWin;
	public bool OnlyOnce;
	public bool LockInput;
	public bool DeleteOnDone;
	public bool ForceEvenIfTutorialIsOff;
	/// <summary>
	/// Set when the last page is finished or restored from save data; cleared by ResetAllProgress.
	/// </summary>
	public bool EverViewed;
	/// <summary>
	/// The page on screen. PageNumber is 1-based, so Steps[PageNumber] is the next page and
	/// Steps[PageNumber - 2] is the previous one.
	/// </summary>
	public TomeTipStep CurrentStep;
	/// <summary>
	/// Stays null for single-page tips; HasMultiplePages and NumPages depend on that null.
	/// </summary>
	public List<TomeTipStep> Steps;
	public bool DialogComplete;

	/// <summary>
	/// Shared by all tips. Show sets it, and Advance uses it on the last page. It is null when the
	/// tip was opened through Show() with no object.
	/// </summary>
	public static Component_TomeTipObj s_mostRecentTomeTipObjectComponent = null;

	public TomeTip(
		string tomeID, 
		string showInWorldMapAfterLevel,
		string speakerPrefab,
		string focalObjectPrefab,
		HelpArrowTypeID arrowID,
		string locKeyHeader,
		string locKeytext,
		string cinematicsId,
		bool autoWin,
		bool onlyOnce,
		bool lockInput,
		bool deleteOnDone, 
		bool force )
	{

		m_showInWorldMapAfterLevel = showInWorldMapAfterLevel;
		m_locKey_header = locKeyHeader;
		m_cinematicsID = cinematicsId;

		// Save it off for later – we need it to create a Tip with multiple pages as well as a display id
		this.ID = tomeID;

		NumSteps = 1;
		AutoWin = autoWin;
		OnlyOnce = onlyOnce;
		LockInput = lockInput;
		DeleteOnDone = deleteOnDone;
		ForceEvenIfTutorialIsOff = force;

		// only one step
		CurrentStep = new TomeTipStep( speakerPrefab, focalObjectPrefab, arrowID, locKeyHeader, locKeytext, NumSteps );
	}

	public static UberDictionary<string,TomeTip> Tips
	{
		get{ return tipsRegular; }
	}
	
	public bool HasMultiplePages
	{
		// True once AddStep has run at least once, because Steps is only created there.
		get{ return Steps != null; }
	}

	public int NumPages
	{
		get
		{
			if( HasMultiplePages == true )
			{
				return Steps.Count;
			}
			else
			{
				return 1;
			}
		}
	}

	public bool OnLastPage
	{
		// For example, with 3 pages this is true when PageNumber is 3. A single-page tip is always
		// on its last page, since its page number and NumPages are both 1.
		get{ return CurrentStep.PageNumber == NumPages; }
	}

	/// <summary>
	/// Clears the shown list and EverViewed on every loaded tip; CurrentStep and DialogComplete are
	/// left as they are.
	/// </summary>
	public static void ResetAllProgress()
	{
		TomeTip.TipsShownBefore.Clear();

		foreach( TomeTip tomeTip in tipsRegular.Values )
		{
			tomeTip.ClearProgress();
		}
	}

	public static bool AnyTutorialShowing()
	{
		// Only the in-level/home window is consulted, not the world map one.
		return InLevel_UIEventHandler.Instance.TomeTipWindowComponent.IsShowing;
	}

	void ClearProgress()
	{
		EverViewed = false;
	}

	// Add to this dialog
	public void AddStep(
		string speakerPrefab,
		string focalObjectPrefab,
		HelpArrowTypeID arrowID,
		string locKeyHeader,
		string locKeyText )
	{
		// On the first extra page, the existing CurrentStep becomes element 0 of Steps, so each
		// page's index is its page number minus 1.
		if( Steps == null )
		{
			Steps = new List<TomeTipStep>();

			// do not need to re-add the first one
			Steps.Add( this.CurrentStep );
		}

		NumSteps++;

		// Example: the constructor makes page 1. The first AddStep puts it in Steps, raises
		// NumSteps to 2 and appends page 2 at index 1.
		TomeTipStep dialogStep = new TomeTipStep( speakerPrefab, focalObjectPrefab, arrowID, locKeyHeader, locKeyText, NumSteps );

		Steps.Add( dialogStep );
	}

	public static bool ShowDialog( string id )
	{
		// Returns false for an unknown ID or when tutorials are off and the tip isn't forced;
		// otherwise returns whatever Show returns.
		if( Tips.ContainsKey( id ) == false ) 
		{
			return false;
		}

		TomeTip tip = Tips[ id ];
		if( (Game.TutorialOn == false) && (tip.ForceEvenIfTutorialIsOff == false) )
		{
			return false;
		}
		else
		{
			return tip.Show();
		}
	}

	public static bool ShowGameTip(string tipID ) 
	{
		return ShowDialog(tipID);
	}

	public static TomeTip GetTip(GameTipTypeID id)
	{
		TomeTip tomeTip;
		// Lookup is by the enum member's name. A missing entry logs an error and yields null.
		if(Tips.TryGetValue(id.ToString(), out tomeTip) == false)
		{
			GuiManager.ErrorMessage("Trying to show gameTip that isn't in the Tips Dictionary: " + id);
			return null;
		}

		return tomeTip;
	} 

	public static bool EverShown(GameTipTypeID id)
	{
		TomeTip tomeTip = GetTip(id);
		if (tomeTip == null)
			return false;
		
		// Checks the persistent shown list rather than EverViewed. An unknown ID returns false
		// after GetTip logs an error.
		return TipsShownBefore.Contains(id.ToString());
	}

	public static bool ShowGameTip(GameTipTypeID tipID ) 
	{
		TomeTip tomeTip;
		if(Tips.TryGetValue(tipID.ToString(), out tomeTip) == false)
		{
			GuiManager.ErrorMessage("Trying to show gameTip that isn't in the Tips Dictionary: " + tipID);
			return false;
		}

		if( (Game.TutorialOn == false) && (tomeTip.ForceEvenIfTutorialIsOff == false) )
		{
			return false;
		}
		else
		{
			return tomeTip.Show();
		}
	}

	public bool Show()
	{
		return Show( null );
	}

	public bool Show( Component_TomeTipObj tomeTipObjectComponent, bool tipRequestedManuallyByPlayer = false, bool showCinematic = true )
	{
        // Returns false with no side effects when any of the checks below fails. A
        // player-requested tip ignores the tutorial-off setting.
        if ((Game.TutorialOn == false) && (tipRequestedManuallyByPlayer == false) && (this.ForceEvenIfTutorialIsOff == false))
        {
            return false;
        }

        // A once-only tip is blocked after its ID has been recorded, unless the debug flag allows
        // repeats.
        if (OnlyOnce == true && TipsShownBefore.Contains(ID) && DEBUG.Tips_AllowRepeats == false)
        {
            return false;
        }

        // Only one tip window may be open at a time in the current scene.
        if( Game.InLevelOrHome && InLevel_UIEventHandler.Instance.TomeTipWindowComponent.IsShowing == true )
        {
            return false;
        }
        if (Game.InWorld && WorldMap_UIEventHandler.Instance.TomeTipWindowComponent.IsShowing == true)
        {
            return false;
        }
        
        // For a Before-timing cinematic, Show returns true at once. The completion callback calls
        // Show again with showCinematic false, so this branch is skipped and the checks above run
        // again at that later time. An empty header key on the current step marks the tip as
        // cinematic-only, and then no text follows. Other timings fall through and show the text
        // now.
        if (showCinematic && !string.IsNullOrEmpty(m_cinematicsID))
        {
        	CinematicsData cinematicsData = CinematicsData.CinematicsDefinitions[m_cinematicsID];
        	bool isCinematicOnly = CurrentStep.m_locKey_header == string.Empty; 
            if(cinematicsData.CinematicsTiming == CinematicsData.Timing.Before )
            {
	            TryToShowCinematics(CinematicsData.Timing.Before, 
	            	() => 
	            		{ 
	            			// only show the text after if the cinematic has associated text
	            			if(!isCinematicOnly)
								Show(tomeTipObjectComponent, tipRequestedManuallyByPlayer, false );
		            	});
		        return true;
            }
    	}

        s_mostRecentTomeTipObjectComponent = tomeTipObjectComponent;
        DialogComplete = false;

		// Each showing restarts at page 1.
		if( HasMultiplePages == true )
		{
			CurrentStep = Steps[0];
		}

        if (Game.InLevelOrHome)
        {
            // SetData is called before the transition starts, so the window has this tip's data
            // when it appears.
            InLevel_UIEventHandler.Instance.TomeTipWindowComponent.SetData(this);
            InLevel_UIEventHandler.Instance.TomeTipWindowComponent.m_transitioner.Show();
        }
        else if(Game.InWorld)
        {
            WorldMap_UIEventHandler.Instance.TomeTipWindowComponent.SetData(this);
            WorldMap_UIEventHandler.Instance.TomeTipWindowComponent.m_transitioner.Show();
        }

		AudioManager.Instance.Play(AudioManager.Instance.SFX_OpenTomeTip, 1f);

		// Any state other than level/home reports "World Map" as the location.
		string levelID = Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map";
		BrataRen.MergeDragons.GGAnalyticsHelper.SendTutorialEvent(levelID, this.ID, this.CurrentStep.PageNumber);
		
        return true;
    }

	public void Advance()
	{
		// On the last page, this marks the tip complete, notifies the level, records the ID,
		// updates the triggering object and may complete the level. CurrentStep does not move, so
		// the analytics event below reports the last page again.
		if( OnLastPage == true )
		{
            DialogComplete = true;
            EverViewed = true;

            if (Game.Instance.CurrentLevel != null)
            {
                Game.Instance.CurrentLevel.TomeTipFinishedShowing();
            }
            
			SaveCompletedState();

			// Update the little question mark for the dragon who was talking if there is one
			if(s_mostRecentTomeTipObjectComponent != null)
			{
				s_mostRecentTomeTipObjectComponent.UpdateQuestionMarkAndEffectsState();
				s_mostRecentTomeTipObjectComponent.CompletedTheTip();
			}
            
            if (AutoWin == true && Game.Instance.CurrentLevel != null)
            {
                // An AutoWin tip ends the level as soon as its last page is read.
                Game.Instance.CurrentLevel.SetState(LevelStateID.Complete);
            }
		}
		else
		{
			// Only reached when not on the last page, so single-page tips, whose Steps is null,
			// never get here. Example: from page 2 (index 1), Steps[2] is page 3.
			CurrentStep = Steps[ CurrentStep.PageNumber ];
			
			// re-assign the headerKey that might have been changed per page
			if (CurrentStep.m_locKey_header != string.Empty)
				this.m_locKey_header = CurrentStep.m_locKey_header;
		}
		
		string levelID = Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map";
		BrataRen.MergeDragons.GGAnalyticsHelper.SendTutorialEvent(levelID, this.ID, this.CurrentStep.PageNumber);

		AudioManager.Instance.Play(AudioManager.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
	}

	internal void GoBackOnePage()
	{
		// Going back from page 1 does nothing: no sound and no event.
		if(this.CurrentStep.PageNumber <= 1)
			return;

		// Example: from page 3, Steps[1] is page 2.
		CurrentStep = Steps[ CurrentStep.PageNumber - 2 ];
		
		// re-assign the headerKey that might have been changed per page
		if (CurrentStep.m_locKey_header != string.Empty)
			this.m_locKey_header = CurrentStep.m_locKey_header;

		AudioManager.Instance.Play(AudioManager.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);

		string levelID = Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map";
		BrataRen.MergeDragons.GGAnalyticsHelper.SendTutorialEvent(levelID, this.ID, this.CurrentStep.PageNumber);
	}

	void SaveCompletedState()
	{
		// The ID is added and reported to Track only the first time, so repeat viewings add no
		// duplicates.
		if( TipsShownBefore.Contains( ID ) == false )
		{
			TipsShownBefore.Add( ID );
			Track.TutorialStepComplete( ID );
		}
	}

	public void TomeTipFinishedShowing()
	{
    	// In the Level_Grasslands_1 away level, finishing the Tip_DoubleTap tip puts a double-tap
    	// arrow on a flower.
    	if( Game.InAwayLevel && Game.Instance.CurrentLevel.Data.LevelID == "Level_Grasslands_1")
    	{
	    	// Show the double tap arrow in the first Grasslands level
	    	if(GameTipTypeID.Tip_DoubleTap.ToString().Equals(ID))
	    	{
	    		ShowDoubleTapArrowOnFlower();
	    	}
    	}
		
		// After-timing cinematics play here. Once the cinematic ends on the world map, the quest
		// bubble is shown.
		if (!string.IsNullOrEmpty(m_cinematicsID))
		{
	        TryToShowCinematics(CinematicsData.Timing.After, ()=> 
	        {
				if(Game.InWorld ) // world map, show the quest bubble for Ezra
				{
					WorldMapManager.Instance.ShowEzraQuestBubble();

				}
			});
		}
	}

    	
	/// <summary>
	/// Starts the cinematic only when its configured timing matches the requested one. Otherwise
	/// nothing starts, and onCinematicComplete is never invoked.
	/// </summary>
	void TryToShowCinematics(CinematicsData.Timing timing, System.Action onCinematicComplete = null) 
	{
		CinematicsData cinematicsData = CinematicsData.CinematicsDefinitions[m_cinematicsID];
	    if(cinematicsData.CinematicsTiming == timing )
	    {
			if(Game.InLevelOrHome)
			{
				InLevel_UIEventHandler.Instance.GGCinematicController.TryStartCinematic( cinematicsData, onCinematicComplete);
			}
			else
			{
				WorldMap_UIEventHandler.Instance.GGCinematicController.TryStartCinematic( cinematicsData, onCinematicComplete);
			}
		}
	}
		
	// Flowers are different objects based on orientation, so both variants are checked for the double tap arrow.
	void ShowDoubleTapArrowOnFlower()
	{
		MatchObjectDefinition def1 = MatchObjectDefinition.Definitions["Dreamflower_2"];
		MatchObjectDefinition def2 = MatchObjectDefinition.Definitions["Dreamflower_3"];
		
		bool arrowAdded = false;

		// Both flower variants are gathered into one list, so either kind can receive the arrow.
		List<DrawnObject> objList = new List<DrawnObject>();
		
		if(DrawnObject.DrawnObjectLists.ContainsKey(def1))
		{
			objList.AddRange(DrawnObject.DrawnObjectLists[def1]);
		}
		
		if(DrawnObject.DrawnObjectLists.ContainsKey(def2))
		{
			objList.AddRange(DrawnObject.DrawnObjectLists[def2]);
		}

		// Stops at the first object that accepts the arrow. If none accepts it, no arrow appears.
		foreach(DrawnObject obj in objList)
		{
			arrowAdded = obj.TryAddDoubleTapArrow();
			
			if(arrowAdded)
			{
				// the arrow only needs to be added once
				return;
			}
		}
	}
	
#region Data Loading
	//-----------------------------------------------------------------------------------------------
	// Make a list of Tips from the data that's in the Excel data file: "_Data_Dialogs"
	//-----------------------------------------------------------------------------------------------
	private const string k_DataResourceFileName = "_Data_Dialogs";
    /// <summary>
    /// Maximum number of rows read per LoadTips call.
    /// </summary>
    const int k_rowsToLoadPerFrame = 5000;
	
	private static ExcelTextDatabase dbCached = null;
	
	static int totalEntries = 0;
	
	/// <summary>
	/// dbForLoad, dictionary and dbCached exist only while loading; CleanUpAfterLoad drops them.
	/// </summary>
	private static ExcelTextDatabase dbForLoad = null;
	private static UberDictionary<string,TomeTip> dictionary;

	/// <summary>
	/// Reads the database only when it isn't already cached, and records the row count used for the
	/// progress fraction.
	/// </summary>
	public static void Init()
	{
		// Read the data from a file
		if( dbCached == null )
		{
			dbCached = new ExcelTextDatabase (new string[] { k_DataResourceFileName });
		}

		totalEntries = dbCached.Rows.Count;
		
		//Transfer refs
		dbForLoad = dbCached;
		
		//Declare the dictionary
		dictionary = tipsRegular;
	}
	
	/// <summary>
	/// Read position that carries over between LoadTips calls; CleanUpAfterLoad does not reset it.
	/// </summary>
	static int s_currentLoadRow = 0;
	
	/// <summary>
	/// Example with 12000 rows: the first two calls each read 5000 rows and report MoreDataToLoad
	/// with progress of about 0.42 and 0.83. The third call reads 2000 rows, finds no row 12000,
	/// and reports AllDataLoaded with progress 1.
	/// </summary>
	public static void LoadTips(out DataLoadStateID loadState, out float scriptLoadPercent)
	{

		if( dbCached == null)
		{
			Init();
		}

		// Overwritten on the first loop pass, because at least one row is always attempted.
		loadState = DataLoadStateID.AllDataLoaded;

		// Read the data and load
		for( int currentTipCount = 0; currentTipCount < k_rowsToLoadPerFrame; currentTipCount++ )
		{
			loadState = LoadRow( s_currentLoadRow );

			if( loadState == DataLoadStateID.AllDataLoaded )
			{
				break;
			}
		}
		
		scriptLoadPercent = (float)s_currentLoadRow / (float)(totalEntries);
	}

	public static void CleanUpAfterLoad()
	{
		dbForLoad = null;
		dictionary = null;
		dbCached = null;
		totalEntries = 0;
	}
	
	public static DataLoadStateID LoadRow( int index )
	{
		// An index past the end returns AllDataLoaded without advancing the position. Rows with an
		// empty body key still count toward progress.
		if (index< dbForLoad.Rows.Count )
		{
			ExcelRow row = dbForLoad.Rows[ index ];

			s_currentLoadRow++;
			
			// only rows with a body key hold a tip step
			if( row["Key - Body"].String() != string.Empty )
			{
				LoadRow(row);
			}

			return DataLoadStateID.MoreDataToLoad;
		}
		else
		{
			return DataLoadStateID.AllDataLoaded;
		}
	}
	
	/// <summary>
	/// The tip that continuation rows attach to; it stays null until a row with a Dialog ID has
	/// been read.
	/// </summary>
	public static TomeTip s_lastTipCreated = null;
	
	//-----------------------------------------------------------------------------------------------
	// LoadTipRow
	// Takes a row from the Excel data and creates the corresponding Tip
	//-----------------------------------------------------------------------------------------------
	public static void LoadRow(ExcelRow row)
	{
		string tomeID = (string) row["Dialog ID"]; 
		string showInWorldMapAfterLevel = (string) row["Show In World Map After Level"];
		string prefab = (string) row["Speaker Prefab"];
		string focalObjectPrefab = (string) row["Focal Object Prefab"];
		
		string langId_header = (string)row["Key - Header"];
		string langId_body = (string)row["Key - Body"];
		string cinematicsData = (string) row["Cinematics ID"];
		
		bool autoWin = (bool) row["Auto Win?"];
		bool onlyOnce = (bool) row["Once Only?"];
		bool lockInput = (bool) row["Lock Input?"];
		bool deleteOnDone = (bool)row["Delete on Done?"];
		bool force = (bool)row["Force?"];

		HelpArrowTypeID arrowID = HelpArrowTypeID.NONE;
		// An empty Arrow ID cell leaves the arrow as NONE.
		if( row["Arrow ID"].HasValue )
		{
			arrowID = Globals.GetEnumValue<HelpArrowTypeID>((string) row["Arrow ID"]);
		}
		
		// A continuation row uses only its prefab, focal object, arrow, header and body. Its
		// cinematics ID and flag cells are ignored.
		if(tomeID != string.Empty)
		{
			var newTomeTip = new TomeTip( tomeID, showInWorldMapAfterLevel, prefab, focalObjectPrefab, arrowID, langId_header, langId_body, cinematicsData, autoWin, onlyOnce, lockInput, deleteOnDone, force );
			dictionary.Add( tomeID, newTomeTip );
			s_lastTipCreated = newTomeTip;
		}
		else // this is a continuation of the last row
		{
			s_lastTipCreated.AddStep( prefab, focalObjectPrefab, arrowID, langId_header, langId_body );
		}
	}
#endregion

#region Saving and Loading
	//-----------------------------------------------------------------------------------------------
	// GetSaveDataObject()
	// Create the data object that holds all the tutorial data to be saved off.
	//-----------------------------------------------------------------------------------------------
	public static SaveData_Tutorial GetSaveDataObject()
	{
		SaveData_Tutorial data = new SaveData_Tutorial();
		// Stores a reference to the live list, so later changes to TipsShownBefore are visible
		// through this object.
		data.m_tipsShownBefore = TipsShownBefore;
		return data;
	} // end GetSaveDataObject()
	
	//-----------------------------------------------------------------------------------------------
	// InitFromSaveData()
	// Set the runtime values from the data loaded off the disk.
	//-----------------------------------------------------------------------------------------------
	public static void InitFromSaveData(SaveData_Tutorial data)
	{
		// Replaces the list with the saved one. EverViewed is restored only for tips already
		// loaded, so this must run after LoadTips finishes; unknown IDs stay in the list.
		TipsShownBefore = data.m_tipsShownBefore;
		
		foreach( string id in TipsShownBefore )
		{
			if( tipsRegular.ContainsKey( id ) )
			{
				tipsRegular[ id ].EverViewed = true;
			}
		}
	} // end InitFromSaveData()
#endregion
}
