/*
 * Goal tracks one quest on a level. The constructor registers it into its level's data as a fog
 * goal, a chain goal or a plain star goal. Progress arrives through SatisfyOnce,
 * SetSatisfactionCount, Skip or saved data and is counted against TimesToComplete. TryComplete
 * then sends completion either to the goal's fog area or to the in-level star UI. Display text
 * comes from localization keys, with placeholders filled from the target prefab's definition.
 */
using System;
using I2.Loc;
using UnityEngine;

public class Goal {
	// -------------
	// Constructors
	// -------------

	public Goal(string levelName, string localID, BrataRen.MergeDragons.Goals.GameActionTypeID goalType, GoalChainID chain, FogGroupID fogGroupID,
        string textLocKey, string helpLocKey, string prefabName, CategoryID targetCategory, string iconPrefab, int numberOfRepetitionsRequired,int overrideStarIndex
        ,int skipCostGems
    ) {

        LevelID = levelName;
		LocalID = localID;
		GoalType = goalType;
		m_locKey_text = textLocKey;
        m_locKey_helpText = helpLocKey;
        
		PrefabName = prefabName;
		TargetCategory = targetCategory;
		IconPrefabName = iconPrefab;
        FogGroup = fogGroupID;
		ChainID = chain;
		OverrideStarRewardIndex = overrideStarIndex;

		// The configured multiplier scales the gem cost and the result is rounded. With a
		// multiplier of 0.5, a cost of 25 gives 12.5, which Mathf.RoundToInt rounds to the even
		// 12.
		float globalMultiplier = BrataRen.MergeDragons.MergeDragonsAppConfig.LOW_COST_SKIP_CAMP_QUEST_MULTIPLIER;
		SkipCostGems = Mathf.RoundToInt(globalMultiplier * skipCostGems);

		// This only reports the conflict; the goal is still built and registered.
		if (PrefabName != string.Empty && TargetCategory != CategoryID.NONE) {
			GuiManager.ErrorMessage("A goal has both a Target Prefab Name AND and a Target Category ID. It can only have one or the other." + ToString());
		}


		// A count of zero or less leaves TimesToComplete at its default of 1 and builds no count
		// label here.
		if (numberOfRepetitionsRequired > 0) {
			TimesToComplete = numberOfRepetitionsRequired;
			UpdateCountText();
		}

		// Ensure that the goal is unique in its level
		LevelDataManager.LevelData[levelName].TryVerifyUniqueLocalID_AndAddToGoalIDMap(this);

		// Put the goal in the right list of the right level
		AddGoalToLevelData(levelName, fogGroupID);

		// ToString reads Text, so both strings pass through DoSubstitutions. Any brace left over
		// marks a placeholder that was not replaced, for example {NAME} when PrefabName has no
		// definition.
		if (Debug.isDebugBuild) {

			string txt = ToString();
			if (txt.Contains("{") || txt.Contains("}")) {
				GuiManager.ErrorMessage("Found a goal with { or } still in the text: " + txt);
			}

			string helpTxt = HelpText;
			if (helpTxt.Contains("{") || helpTxt.Contains("}")) {
				GuiManager.ErrorMessage("Found a goal with { or } still in the help text: " + helpTxt);
			}

			if (DEBUG.PrintGoalsOnLoad) {
				MonoBehaviour.print(txt);
			}
		}
	}


	// ---------
	// Access
	// ---------
	public bool CanPayToSkip {
		get {
			// Both the default of -1 and a cost of 0 mean the goal cannot be skipped.
			return SkipCostGems > 0;
		}
	}


	public bool Complete {
		get {
			return m_completed;
		}
	}


	public bool HasOverrideStar {
		get {
			// The default index of -1 means no override; an index past the end of the fallen-star
			// list is ignored the same way.
			return OverrideStarRewardIndex > -1 && OverrideStarRewardIndex < PrefabDB.kPrefabNames_FallenStars.Length;
		}
	}


	public string Text {
		get {
            // An empty key returns empty text without a localization lookup.
            if (m_locKey_text == string.Empty)
                return string.Empty;
				string txt = ScriptLocalization.Get(m_locKey_text);

				return DoSubstitutions(txt);
		}
	}


	public string HelpText {
		get {
            if (m_locKey_helpText == string.Empty)
                return string.Empty;

            string txt = ScriptLocalization.Get(m_locKey_helpText);
			return DoSubstitutions(txt);
		}
	}
	
	
	public bool IsFogGoal {
		get {
			return FogGroup != FogGroupID.NONE;
		}
	}


	public Component_FogArea FogArea {
		get {
			// Returns null for non-fog goals and for fog groups that have no area on the board, so
			// callers must check for null.
			if (!IsFogGoal)
				return null;

			if (Singleton<Board>.Instance.m_fogMap.FogAreas.ContainsKey(FogGroup))
				return Singleton<Board>.Instance.m_fogMap.FogAreas[FogGroup];

			return null;
		}
	}


	public string CountLabelText {
		get {
			return m_countLabelText;
		}
	}


	/// <summary>
	/// If A goal doesn't have an Icon we won't try to download or load it.
	/// </summary>
	public bool HasIcon {
		get {
			return IconPrefabName != string.Empty;
		}
	}


	/// <summary>
	/// Each goal has an index after trimming 
	/// </summary>
	public int UIIndex {
		get {
			// The index is the goal's position in the current level's ActiveStarGoals. If there is
			// no level or the goal is not in that list, an error is reported and 0 is returned.
			if (Game.Instance.CurrentLevel == null ||
				!Game.Instance.CurrentLevel.Data.ActiveStarGoals.Contains(this)) {
					
                GuiManager.ErrorMessage("Error trying to get Goal's UI Index. " +
                        "Current Level: " + Game.Instance.CurrentLevel +
                        " Goal is in ActiveStarGoalsList: " + (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Data.ActiveStarGoals.Contains(this)));
                return 0;
			}

			return Game.Instance.CurrentLevel.Data.ActiveStarGoals.IndexOf(this);
		}
	}


	/// <summary>
	/// Each goal goes into exactly one bucket: fog goals by group, chain goals on home and event
	/// levels, otherwise the star list.
	/// </summary>
	private void AddGoalToLevelData(string levelName, FogGroupID fogGroupID) {
		LevelData ld = LevelDataManager.LevelData[levelName];

		if(fogGroupID != FogGroupID.NONE)
		{
			ld.FogGoals.Add(FogGroup, this);
		}
		else if (ld.IsAHomeArea || ld.IsEventLevel) {
			// Promote any normal goals that have a Chain ID set to Home goals.
			// Obviously, when changing from Home to Chain, you need the Chain dictionary
			// set up, so be sure to regenerate the ChainDB yaml file.
			if (ChainID == GoalChainID.NONE) {
				// On this path the goal is added to no list and counts toward no star total.
				GuiManager.ErrorMessage("Home Levels require that the normal goals have a Chain ID set.");
				return;
			}

			ld.AddChainGoal(this);
			LevelDataManager.TotalHomeStarsPossible++;

		} else {
			if (ChainID != GoalChainID.NONE)
			{
				GuiManager.ErrorMessage("Normal Levels aren't supposed to have goals with Chain IDs set! They are only supposed to have a max of 3 goals!");
				return;
			}
			// The position in this list is what UIIndex later returns.
			ld.ActiveStarGoals.Add(this);
			LevelDataManager.TotalLevelStarsPossible++;
		}
	}




	//#region ACTIONS ---------- ACTIONS ------------------ ACTIONS --------- ACTIONS -----------

	public void Reset() {
		// Clears progress and the viewed flag and rebuilds the label; no UI or fog area is told.
		m_completed = false;
		EverViewed = false;
		TimesDoneSoFar = 0;
		UpdateCountText();
	}


	public void SatisfyOnce() {
		TimesDoneSoFar++;

		// The label stops at the target, so with a target of 3 a fourth report leaves it at "3 /
		// 3".
		if (TimesDoneSoFar <= TimesToComplete)
			UpdateCountText();

		TryComplete();
	}


	public void ForceComplete() {
		// Sets only the flag: no UI update, no count change and no fog-area notice.
		m_completed = true;
	}


	public void Skip() {
		// Fills the count, marks the goal complete and shows completion with no delay. The
		// star-goal completion path is bypassed.
		TimesDoneSoFar = TimesToComplete;
		m_completed = true;
		UpdateCountText();

		CompleteGoalInUI(0f);

		// Home areas also refresh the alarm-clock star count and report the total of completed
		// chain goals.
		if (Game.InAHomeArea) {
			BrataRen.MergeDragons.GGAlarmClockManager.OnStarCountUpdated();
			BrataRen.MergeDragons.LorraVex.GetGameStatsService().Update("hometotalstar",

				Game.Instance.CurrentLevel.Data.GoalsCompleteInAllChains);
		}
	}
	

	public void Debug_ForceComplete() {
		m_completed = true;
	}


	public void SetSatisfactionCount(int numberComplete) {


		// Progress only moves down here and the completed flag is left as it is.
		if (numberComplete < TimesDoneSoFar) {
			// we went backwards somehow, to get numbers back in sync
			TimesDoneSoFar = numberComplete;
			UpdateCountText();
			return;
		}

		if (numberComplete > TimesDoneSoFar) {
			TimesDoneSoFar = numberComplete;

			// Overshoot is clamped, so a target of 5 and a reported 7 store 5.
			if (TimesDoneSoFar > TimesToComplete)
				TimesDoneSoFar = TimesToComplete;

			UpdateCountText();
			TryComplete();
		}
	}


	private void TryComplete() {
		// A completed goal never re-notifies the UI or the fog area.
		if (Complete)
			return;
		if (IsFogGoal)
			TryComplete_FogGoal();
		else
			TryComplete_StarGoal();
	}


	private void TryComplete_StarGoal() {
		// The star UI works by slot index, so nothing happens if the index is rejected.
		if (!GoalManager.VerifyGoalIndex(UIIndex)) {
			return;
		}

		if (TimesDoneSoFar < TimesToComplete) {
			// Score goals update progress without the progress animation.
			bool animateProgress = GoalType != BrataRen.MergeDragons.Goals.GameActionTypeID.Score;
			Singleton<InLevel_UIEventHandler>.Instance.GoalProgressedButNotComplete(UIIndex, animateProgress, this);
		} else {

			m_completed = true;
			// Completion is shown after a 1.5-second delay. Home levels then report total stars,
			// and event levels send a quest event for LocalID.
			CompleteGoalInUI(1.5f);
			BrataRen.MergeDragons.GGAlarmClockManager.OnStarCountUpdated();
            LevelData ld = Game.Instance.CurrentLevel.Data;
			if (ld.IsAHomeArea) {
				BrataRen.MergeDragons.LorraVex.GetGameStatsService().Update("hometotalstar",
					ld.GoalsCompleteInAllChains);
			}
            else if(ld.IsEventLevel)
            {
                BrataRen.MergeDragons.GGAnalyticsHelper.SendEventQuestEvent(LocalID);
            }
		}
	}


	private void TryComplete_FogGoal() {
		// Fog goals do nothing until the target is reached and have no partial-progress UI.
		if (TimesDoneSoFar < TimesToComplete)
			return;

		m_completed = true;
		if(FogArea != null)
			FogArea.GoalComplete();
	}

	public void Debug_TryCompleteGoalInUI() {
		// Acts only when this goal is in GoalManager.StarGoals. Unlike TryComplete_StarGoal, it
		// does not set the completed flag.
		foreach (Goal g in GoalManager.StarGoals) {

			if (g == this) {

				CompleteGoalInUI(1.5f);
				BrataRen.MergeDragons.GGAlarmClockManager.OnStarCountUpdated();
				LevelData ld = Game.Instance.CurrentLevel.Data;
				if (ld.IsAHomeArea) {
					BrataRen.MergeDragons.LorraVex.GetGameStatsService().Update("hometotalstar",

						ld.GoalsCompleteInAllChains);
				}
				return;
			}
		}
	}


	private void CompleteGoalInUI(float delay) {
		if (!GoalManager.VerifyGoalIndex(UIIndex))
			return;
		Singleton<InLevel_UIEventHandler>.Instance.CompleteGoal(UIIndex, this, delay);
	}


	public void UpdateCountText() {
		// For example, 2 done of 5 gives "2 / 5".
		m_countLabelText = TimesDoneSoFar + " / " + TimesToComplete;

		// A fog goal's area is refreshed too, but only while a level or home is loaded.
		if (Game.InLevelOrHome && FogArea != null)
			FogArea.UpdateCountText();
	}

	//#endregion


	//#region UTIL --------------- UTIL --------------- UTIL ---------------- UTIL -----------

	public override string ToString() {
		return string.Format("Quest: Type={0} > {1} on level {2}", GoalType, Text, LevelID);
	}

	public string LocalID = string.Empty;

	public BrataRen.MergeDragons.Goals.GameActionTypeID GoalType;
	public GoalChainID ChainID = GoalChainID.NONE;
	public string LevelID = string.Empty;
	public int ChainQuestNumber;
	/// <summary>
	/// The constructor replaces this default only with a positive repetition count.
	/// </summary>
	public int TimesToComplete = 1;
	public int TimesDoneSoFar;
	/// <summary>
	/// A value of -1 marks the goal as not skippable; see CanPayToSkip.
	/// </summary>
	public int SkipCostGems = -1;
	bool m_completed;
	public bool EverViewed;
	int OverrideStarRewardIndex = -1;
	public FogGroupID FogGroup;



    //These are the keys for the localization CSV Files which define the text and help text for each quest.
    public string m_locKey_text = string.Empty;
    string m_locKey_helpText = string.Empty;


    public string PrefabName;
	public CategoryID TargetCategory;
	public string IconPrefabName;

	string m_countLabelText = string.Empty;





	/// <summary>
	/// A purple star may drop first. It is used only when the level's reward prefab is a normal
	/// fallen star and PurpleStarManager allows one.
	/// </summary>
	public void DropReward() {
		bool startDroppedAlready = false;
		
		// Ignores: CoinSquare, Tree, Egg Basket, etc.

		DrawnObject dObj = null;
		bool prefabHasNormalCategory = MatchObjectDefinition.Definitions[Game.Instance.CurrentLevel.Data.GoalRewardPrefab].Categories.Contains(CategoryID.NormalFallenStars);

		if (prefabHasNormalCategory && PurpleStarManager.CanCreatePurpleStar()) {
			dObj = DrawnObject.CreateInFreeCell("Purple_Star_1", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"));
			Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, dObj.Root);
			startDroppedAlready = true;
		}

		//Ignore Score star and others which are ment to drop out of the level.
		string normalRewardPrefab = GetNormalRewardPrefab();
		// No normal reward drops if the prefab name is empty. It is also skipped if a purple star
		// already dropped and the normal reward is itself a normal fallen star, so the purple star
		// replaces it. Rewards in other categories still drop alongside the purple star.
		if (string.IsNullOrEmpty(normalRewardPrefab) ||
			(startDroppedAlready && MatchObjectDefinition.Definitions[normalRewardPrefab].Categories.Contains(CategoryID.NormalFallenStars)))
			return;

		dObj = DrawnObject.CreateInFreeCell(normalRewardPrefab, PrefabDB.GetPrefab("ParticleRoot_EarthImpact"));
		Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, dObj.Root);
	}


	public string GetNormalRewardPrefab() {
		// An override star takes precedence over the level's default reward prefab.
		if (HasOverrideStar)
			return PrefabDB.kPrefabNames_FallenStars[OverrideStarRewardIndex];

		return Game.Instance.CurrentLevel.Data.GoalRewardPrefab;
	}


	/// <summary>
	/// Replaces {NAME}, {PLURAL} and {Lvl} only when PrefabName has a definition. {#} (the target
	/// count) and {DNW} are always replaced.
	/// </summary>
	private string DoSubstitutions(string targetString) {

		// substitute prefab names related strings		
		bool hasDefiniton = MatchObjectDefinition.Definitions.ContainsKey(PrefabName);
		MatchObjectDefinition optionalDefinition = (hasDefiniton) ?  MatchObjectDefinition.Definitions[PrefabName] : null;
		
		// "?" is shown when the definition has no visible level.
		string lvlRq = "?";
		if (optionalDefinition != null) {
			if(optionalDefinition.HasVisibleLevel)
				lvlRq = optionalDefinition.VisibleLevel.ToString();

			if (PrefabName != string.Empty)
				targetString = targetString.Replace("{NAME}", optionalDefinition.Name);
			
			if (PrefabName != string.Empty && targetString.Contains("{PLURAL}"))
				targetString = targetString.Replace("{PLURAL}", optionalDefinition.NamePlural);
		}

		if (hasDefiniton)
			targetString = targetString.Replace("{Lvl}", ScriptLocalization.Script.ObjectLevelLabel + " " + lvlRq);

		targetString = targetString.Replace("{#}", TimesToComplete.ToString());
		targetString = targetString.Replace("{DNW}", ScriptLocalization.Get("Goal_DoesNotWork"));

		return targetString;
	}



	//---------------------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------------------


	public SaveData_Goal GetSaveDataObject() {
		// TimesToComplete is not saved; it comes from the goal definition when the goal is built.
		SaveData_Goal data = new SaveData_Goal();
		data.m_localID = LocalID;
		data.m_timesDoneSoFar = TimesDoneSoFar;
		data.m_completed = Complete;
		data.m_everViewed = EverViewed;

		return data;
	}


	public void InitFromSaveData(SaveData_Goal data) {
		TimesDoneSoFar = data.m_timesDoneSoFar;
		m_completed = data.m_completed;
		EverViewed = data.m_everViewed;

		// Rebuilding the label here keeps "done / target" in step with the restored count.
		if (TimesToComplete > 0)
			UpdateCountText();
	}


	//#endregion
}
