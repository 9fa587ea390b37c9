/*
 * Runs goal progress for the current level. LoadGoals fills the static AllGoals list from a data
 * sheet. Gameplay calls (healing, matches, kills, score, dragon power, object creation) then
 * update the goals of the current level, and every update is gated by ProgressAllowed. The UI
 * methods copy a goal's state into the star buttons and the goal info panel of
 * InLevel_UIEventHandler. Init must run first so that action events from GameActionHandler reach
 * the prefab-based and category-based handlers.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons.Goals;
using I2.Loc;

public class GoalManager : Singleton<GoalManager>
{
    /// <summary>
    /// Counter behind ProgressAllowed: it starts at 0, each DisableGoalProgression lowers it and
    /// each EnableGoalProgression raises it, so two disables need two enables before progress
    /// resumes.
    /// </summary>
    private static int s_progressAllowedLock = 0;

    /// <summary>
    /// Every goal from the sheet, for all levels, in sheet row order; LoadGoals clears and refills
    /// it.
    /// </summary>
    public static readonly List<Goal> AllGoals = new List<Goal>();

    /// <summary>
    /// Resource name passed to ExcelTextDatabase in LoadSheet.
    /// </summary>
    private const string k_DataResourceFileName = "_Data_Goals";
    private const string k_GoalsDataTabName = "Goals";

    private const int k_NONE = -1;
        
    /// <summary>
    /// Both properties are null when no level is loaded, so ProgressAllowed is false then;
    /// StarGoals reads the level's active star goals and FogGoals reads the values of the level's
    /// fog goal map.
    /// </summary>
    public static IEnumerable<Goal> StarGoals { get { return Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.Data.ActiveStarGoals : null; } }
    public static IEnumerable<Goal> FogGoals { get { return Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.FogGoals.Values : null; } }

    #region ActionHandlerInit
    /// <summary>
    /// Each handler is stored once, so every subscription in Init uses the same delegate object.
    /// </summary>
    private static GameActionHandler.ActionDelegate s_prefabBasedGoalAction;
    private static GameActionHandler.ActionDelegate s_categoryBasedGoalAction;
    #endregion

    #region Public Static Flow & Init
    /// <summary>
    /// A level that is being played can veto progress through AllowGoalProgress; otherwise progress
    /// needs the lock counter at 0 or above and a loaded level.
    /// </summary>
    public static bool ProgressAllowed //pass: turn progress off/on at will for system controls
    {
        get
        {
            if (Game.GameState == GameStateID.InLevel
                && Game.Instance.CurrentLevel != null
                && !Game.Instance.CurrentLevel.AllowGoalProgress())
                return false;

            return s_progressAllowedLock >= 0 && StarGoals != null;
        }
    }
    /// <summary>
    /// Subscribes both handlers to GameActionHandler.OnAction; each call adds them again, so a
    /// second call makes every action count twice.
    /// </summary>
    public static void Init()
    {
        if (s_prefabBasedGoalAction == null)
            s_prefabBasedGoalAction = PrefabBasedGoalAction;
        GameActionHandler.OnAction += s_prefabBasedGoalAction;

        if (s_categoryBasedGoalAction == null)
            s_categoryBasedGoalAction = CategoryBasedGoalAction;
        GameActionHandler.OnAction += s_categoryBasedGoalAction;
    }
    #endregion

    #region Load
    /// <summary>
    /// Clearing first means a reload replaces the goals rather than adding to them.
    /// </summary>
    public static void LoadGoals()
    {
        AllGoals.Clear();
        LoadSheet();
    }
    /// <summary>
    /// Each row of the sheet becomes at most one Goal; rows with an empty Level ID are treated as
    /// blank and skipped.
    /// </summary>
    private static void LoadSheet()
    {
        ExcelTextDatabase tx = new ExcelTextDatabase(new string[] { k_DataResourceFileName });
        foreach (ExcelRow row in tx.Rows)
        {
            if (row["Level ID"].String() == string.Empty)
                continue;

            LoadRowData(row);
        }
    }
    /// <summary>
    /// Reads one sheet row into a Goal and appends it to AllGoals; the optional columns Chain, Fog
    /// Group and Object Target Category fall back to NONE when empty.
    /// </summary>
    protected static void LoadRowData(ExcelRow row)
    {
        string levelId =            (string)row["Level ID"];
        string goalId =             (string)row["Goal ID"];

        string text =               (string)row["Key - Text"];
        string helpText =           (string)row["Key - Help"];

        string prefabName =         (string)row["Object Target Prefab Name"];
        string iconPrefabName =     (string)row["Icon Prefab"];

        int count =                 (int)   row["Count"];
        int skipCost = (int)row["Skip Cost"];
        GameActionTypeID goalType = Globals.GetEnumValue<GameActionTypeID>((string)row["Objective Type"]);


        GoalChainID chainId = GoalChainID.NONE;
        if (row["Chain"].HasValue)
            chainId = Globals.GetEnumValue<GoalChainID>((string)row["Chain"]);

        FogGroupID fogGroup = FogGroupID.NONE;
        if (row["Fog Group"].HasValue)
            fogGroup = Globals.GetEnumValue<FogGroupID>((string)row["Fog Group"]);

        CategoryID targetCategory = CategoryID.NONE;
        if (row["Object Target Category"].HasValue)
            targetCategory = Globals.GetEnumValue<CategoryID>((string)row["Object Target Category"]);

        // A goal for an unknown level is reported and dropped, so it never reaches AllGoals.
        if (!Level.Exists(levelId))
        {
            GuiManager.ErrorMessage("Trying to load goal for level that doesn't exist: " + levelId);
            return;
        }

        // The sheet counts stars from 1 and the code from 0: a sheet value of 2 gives index 1, and
        // an empty cell gives -1.
        int overrideStarIndex = -1;
        if (row["Override Star Index"].HasValue)
            overrideStarIndex = ((int)row["Override Star Index"]) - 1; //off by one because UI elements are 1-indexed

        Goal newGoal = new Goal(levelId, goalId, goalType, chainId, fogGroup, text, helpText, prefabName, targetCategory, iconPrefabName, count, overrideStarIndex, skipCost);
        AllGoals.Add(newGoal);
    }
    #endregion

    #region Public Static UI
    /// <summary>
    /// Decrements can stack: after two calls the counter is -2, and ProgressAllowed stays false
    /// until it returns to 0.
    /// </summary>
    public static void DisableGoalProgression()
    {
        s_progressAllowedLock--;
    }
    /// <summary>
    /// The ScoreUpdated call lets Score goals catch up with points earned while progress was off;
    /// it only does so if the counter is back at 0 or above.
    /// </summary>
    public static void EnableGoalProgression()
    {
        s_progressAllowedLock++;
        ScoreUpdated();
    }

    /// <summary>
    /// These three lookups search AllGoals across every level and return the first goal of the
    /// requested premium land type, or null if there is none.
    /// </summary>
    public static Goal GetPremiumLandGoal()
    {
        foreach (Goal g in AllGoals)
            if (g.GoalType == GameActionTypeID.PremiumLand)
                return g;
        return null;
    }

    public static Goal GetPremiumLandGoal2()
    {
        foreach (Goal g in AllGoals)
            if (g.GoalType == GameActionTypeID.PremiumLand2)
                return g;
        return null;
    }

    public static Goal GetPremiumLandGoal3()
    {
        foreach (Goal g in AllGoals)
            if (g.GoalType == GameActionTypeID.PremiumLand3)
                return g;
        return null;
    }

    /// <summary>
    /// Recomputes the HaveHealedLand counts and skips heal goals when all land is already healed,
    /// without any new action.
    /// </summary>
    public static void RefreshActiveGoals()
    {
        HaveHealedLandTotal(StarGoals);
    }

    /// <summary>
    /// Goal i is drawn in UI star slot i, so the list order decides which button shows which goal.
    /// </summary>
    public static void SetLevelGoalsTextAndState(List<Goal> goals, string levelIDRequestedBy)
    {
        if (goals == null)
        {
            Globals.LogUnityMessage("Entering a level with no goals defined: " + levelIDRequestedBy);
            return;
        }

        for (int i = 0; i < goals.Count; i++)
            SetGoalButtonState(i, goals[i]);
    }
    /// <summary>
    /// Switches a slot between its empty-star and full-star objects; the "new" label is only turned
    /// on here and is turned off in SetGoalInfoPanelTextAndState once the goal is viewed.
    /// </summary>
    public static void SetGoalButtonState(int goalIndex, Goal goal)
    {
        if (!VerifyGoalIndex(goalIndex))
            return;

        bool showFullStar = goal.Complete;

        Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty[goalIndex].SetActive(!showFullStar);
        Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Full[goalIndex].SetActive(showFullStar);

        if (!showFullStar)
        {
            // The "new" label shows for an unviewed, incomplete goal in a home area, or in an away
            // level that has never been completed.
            if ((Game.InAHomeArea && !goal.EverViewed) || (Game.InAwayLevel && !goal.EverViewed && !Game.Instance.CurrentLevel.Data.EverCompleted))
                Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].SetActive(true);
        }
    }
    /// <summary>
    /// Returns false only when the slot index is past the UI arrays; an index outside the active
    /// star goals only logs an error, and the method still returns true.
    /// </summary>
    public static bool VerifyGoalIndex(int goalIndex)
    {
        if (Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty.Length <= goalIndex)
        {
            GuiManager.ErrorMessage("Trying to set data for goals in the UI, but the UI arrays in InLevel_UIEventHandler do not contain objects for this many goals. "
                                  + "Trying to acess element index: " + goalIndex + ", but highest valid index is: " + (Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty.Length - 1));
            return false;
        }
        else if (goalIndex < 0 || goalIndex >= Game.Instance.CurrentLevel.Data.ActiveStarGoals.Count)
            GuiManager.ErrorMessage("Trying to set data for goals in the UI, but the index is out of bounds for the number of star goals that are active. Index: " + goalIndex);
        return true;
    }
    /// <summary>
    /// Fills the goal info panel for active star goal goalIndex, marks the goal as viewed and hides
    /// its "new" label.
    /// </summary>
    public static void SetGoalInfoPanelTextAndState(int goalIndex)
    {
        BouncingArrow.Disable(HelpArrowTypeID.QuestStar);

        if (!VerifyGoalIndex(goalIndex))
            return;

        Goal goal = Game.Instance.CurrentLevel.Data.ActiveStarGoals[goalIndex];

        #region HighlightsUiStuff
        goal.EverViewed = true;
        if (Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].activeSelf)
            Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].SetActive(false);
        #endregion

        //Goal Title -------------------
        string goalTitle = string.Empty;
        // In a home area the title names the goal's chain (A, B, or any other chain) plus the
        // goal's ChainQuestNumber; elsewhere it uses the 1-based slot, so index 0 shows as quest
        // 1.
        if (Game.InAHomeArea)
        {
            if (goal.ChainID == GoalChainID.A)
                goalTitle = ScriptLocalization.Script.Goal_CreationTitle + " " + goal.ChainQuestNumber;
            else if (goal.ChainID == GoalChainID.B)
                goalTitle = ScriptLocalization.Script.Goal_ActionTitle + " " + goal.ChainQuestNumber;
            else
                goalTitle = ScriptLocalization.Script.Goal_FlourishTitle + " " + goal.ChainQuestNumber;
        }
        else
            goalTitle = ScriptLocalization.Script.Goal_QuestTitle + " " + (goalIndex + 1);
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTitle.text = goalTitle;

        //Help Text -------------------
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_HelpText.text = goal.HelpText;
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_HelpText.gameObject.SetActive(!goal.Complete);

        Singleton<InLevel_UIEventHandler>.Instance.SkipQuestCostLabel.text = goal.SkipCostGems.ToString();

        //Skip Quest Panel
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_InfoPanel.SetActive(false);
        // The skip panel appears only for an incomplete goal that allows paying to skip; the info
        // panel's bottom anchor is set to -993 with it and -877 without it.
        bool showSkip = goal.CanPayToSkip && !goal.Complete;
        Singleton<InLevel_UIEventHandler>.Instance.SkipQuestPanel.gameObject.SetActive(showSkip);
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_InfoPanel.GetComponent<UISprite>().bottomAnchor.absolute = showSkip == false ? -877 : -993;

        //Goal Text -------------------
        bool showWideText = goal.TimesToComplete == 1 && !goal.Complete;
        // The wide text is used when an incomplete goal needs a single completion, which is the
        // case where the count label is hidden.
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalText.gameObject.SetActive(!showWideText);
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTextWide.gameObject.SetActive(showWideText);
        if (showWideText)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTextWide.text = goal.Text;
        }
        else
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalText.text = goal.Text;

        //Reward Icon & Label -------------------
        if (Game.InAHomeArea || Game.InAnEventArea_Type1_ResourceCollection)
        {
            // The reward block appears only in home areas and resource-collection event areas; the
            // name is "-" unless the reward prefab has a known definition.
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardContainerObj.SetActive(true);

            bool hasRewardItemInfo = false;
            string prefabString = goal.GetNormalRewardPrefab();

            if (Game.Instance.CurrentLevel != null && prefabString != null)
            {
                string lookupName = prefabString;

                MatchObjectDefinition rewardDefinition = (!MatchObjectDefinition.Definitions.ContainsKey(lookupName)) ? null : MatchObjectDefinition.Definitions[lookupName];
                if (rewardDefinition != null)
                {
                    string rewardName = rewardDefinition.Name + " " + rewardDefinition.GetVisibleLevelTextShortParenthetical();
                    Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardItemName.text = rewardName;

                    Component_NGUI_DrawnObjectIcon icon = Singleton<InLevel_UIEventHandler>.Instance.UniversalGoals_RewardIcon_DrawnObject;
                    // The icon is recreated only when it is missing or shows another prefab, so
                    // reopening the panel for the same reward reuses it.
                    if (!icon.HasDrawnObject || icon.PrefabNameOfDrawnObject != lookupName)
                        DrawnObject.CreateIcon_ForNGUI(Game.Instance.CurrentLevel.Data.GoalRewardPrefab,
                                                       icon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);

                    hasRewardItemInfo = true;
                }
            }

            if (!hasRewardItemInfo)
                Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardItemName.text = "-";
        }
        else
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardContainerObj.SetActive(false);

        //Count Label
        if (goal.TimesToComplete > 1 && !goal.Complete)
        {
            // The count label appears only for incomplete goals needing more than one completion,
            // matching the wide-text rule above.
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.text = goal.CountLabelText;
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.gameObject.SetActive(true);
        }
        else
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.gameObject.SetActive(false);

        //Done Stamp
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_CompleteStamp.SetActive(goal.Complete);

        //Next Button
        LevelData data = Game.Instance.CurrentLevel.Data;
        // Next is offered only after this goal is complete and its chain still has uncompleted
        // goals.
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_NextGoalButton.SetActive(goal.Complete && data.HasUncompletedGoals(goal.ChainID));

        //Icon
        if (goal.HasIcon)
        {
            Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_Container.SetActive(true);

            Component_NGUI_DrawnObjectIcon icon = Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_DrawnObject;
            // As with the reward icon, the goal icon is redrawn only when it is absent or shows a
            // different prefab.
            if (!icon.HasDrawnObject || icon.PrefabNameOfDrawnObject != goal.IconPrefabName)
                DrawnObject.CreateIcon_ForNGUI(goal.IconPrefabName, icon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        }
        else
            Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_Container.SetActive(false);

    }
    #endregion

    #region Public Static Game Action Goals
    /// <summary>
    /// OnAction handler: when progress is allowed, it checks the action against the current star
    /// goals by the target's prefab name.
    /// </summary>
    private static void PrefabBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, int actionCount = 1)
    {
        if (!ProgressAllowed)
            return;

        PrefabBasedGoalAction(actionType, targetObject.Definition.PrefabName, StarGoals, actionCount);
    }
    /// <summary>
    /// Each incomplete goal of the same action type and prefab name gets SatisfyOnce actionCount
    /// times, so an actionCount of 3 gives three calls and 0 gives none.
    /// </summary>
    private static void PrefabBasedGoalAction(GameActionTypeID actionType, string prefabNameOfObject, IEnumerable<Goal> goalsToCheck, int actionCount = 1)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != actionType)
                continue;

            if (g.PrefabName == prefabNameOfObject)
            {
                for (int a = 0; a < actionCount; a++)
                    g.SatisfyOnce();
            }
        }
    }

    /// <summary>
    /// OnAction handler that matches by category instead of prefab; both handlers receive every
    /// action, so one action can advance a prefab goal and a category goal together.
    /// </summary>
    private static void CategoryBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, int actionCount = 1)
    {
        if (!ProgressAllowed)
            return;

        CategoryBasedGoalAction(actionType, targetObject, StarGoals, actionCount);
    }
    private static void CategoryBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, IEnumerable<Goal> goalsToCheck, int actionCount)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != actionType)
                continue;
            // Goals without a target category are prefab-based and are left to
            // PrefabBasedGoalAction.
            if (g.TargetCategory == CategoryID.NONE)
                continue;

            // CategoryID.ANY matches every object; any other category needs the object to carry
            // it.
            if (g.TargetCategory == CategoryID.ANY || targetObject.HasCategory(g.TargetCategory))
                for (int a = 0; a < actionCount; a++)
                    g.SatisfyOnce();
        }
    }
    /// <summary>
    /// Advances every incomplete goal of the given type by one, whatever object caused it.
    /// </summary>
    public static void GenericSatisfyOnce_GoalChecker(IEnumerable<Goal> goalsToCheck, GameActionTypeID actionType)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != actionType)
                continue;

            g.SatisfyOnce();
        }
    }
    /// <summary>
    /// The cell count goes up first, and then HaveHealedLandTotal sets absolute totals and may skip
    /// heal goals once all land is healed.
    /// </summary>
    public static void HealLandCell()
    {
        if (!ProgressAllowed)
            return;

        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealLandCell);

        HaveHealedLandTotal(StarGoals);
    }
    public static void AllLandHealed()
    {
        if (!ProgressAllowed)
            return;

        // HealAllLand only counts while the level is in the Playing state.
        if (Game.Instance.CurrentLevel.State != LevelStateID.Playing)
            return;

        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealAllLand);
    }
    /// <summary>
    /// A match on dead land counts as a generic heal, and as a MatchOnDeadLand action for prefab
    /// goals and for category goals.
    /// </summary>
    public static void MatchOnDeadLand(DrawnObject obj)
    {
        if (!ProgressAllowed)
            return;

        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealDeadLandWithMatch);
        PrefabBasedGoalAction(GameActionTypeID.MatchOnDeadLand, obj);
        CategoryBasedGoalAction(GameActionTypeID.MatchOnDeadLand, obj);
    }
    public static void ZomblinKilled()
    {
        if (!ProgressAllowed)
            return;

        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.KillZomblins);
    }
    
    /// <summary>
    /// HaveHealedLand goals are set to the absolute number of living cells, not increased by one.
    /// Then incomplete HealAllLand and HealLandCell goals are skipped once the board reports all
    /// land healed, fogged premium land left out.
    /// </summary>
    private static void HaveHealedLandTotal(IEnumerable<Goal> goalsToCheck)
    {
        foreach (Goal goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;

            if (goal.GoalType != GameActionTypeID.HaveHealedLand)
                continue;

            int healedCells = Board.Instance.LivingCells.Count;
            goal.SetSatisfactionCount(healedCells);
        }

        foreach (Goal goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            if (goal.GoalType != GameActionTypeID.HealAllLand && goal.GoalType != GameActionTypeID.HealLandCell)
                continue;

            if (Board.Instance.IsAllLandHealed_ExcludingFoggedPremium())
                goal.Skip();
        }
    }
    #endregion

    #region Fog Goals
    /// <summary>
    /// Recounts every incomplete Have goal from scratch, by prefab when the goal has no category
    /// and by category otherwise; unlike the event handlers it does not check ProgressAllowed.
    /// </summary>
    public static void HomeLoaded_RefreshHaveObjectGoals()
    {
        foreach (Goal g in StarGoals)
        {
            if (g.Complete)
                continue;

            if (g.GoalType != GameActionTypeID.Have)
                continue;

            int numObjectsInWorld = 0;
            if (g.TargetCategory == CategoryID.NONE)
            {
                if (!DrawnObject.DrawnObjectLists.ContainsKey(MatchObjectDefinition.Definitions[g.PrefabName]))
                    continue;

                List<DrawnObject> allOfThisType = DrawnObject.DrawnObjectLists[MatchObjectDefinition.Definitions[g.PrefabName]];
                foreach (DrawnObject obj in allOfThisType)
                {
                    // An object counts only if it is alive, is not a UI icon and is not in the
                    // Keyhole state; the other Have counters below use the same rule.
                    if (!obj.Dead && !obj.IsIcon && obj.State != MatchStateID.Keyhole)
                        numObjectsInWorld += 1;
                }
            }
            else
            {
                if (!DrawnObject.CategoryObjects.ContainsKey(g.TargetCategory))
                    continue;

                List<DrawnObject> allObjectsWithThisCategory = DrawnObject.CategoryObjects[g.TargetCategory];
                foreach (DrawnObject obj in allObjectsWithThisCategory)
                {
                    if (!obj.Dead && !obj.IsIcon && obj.State != MatchStateID.Keyhole)
                        numObjectsInWorld += 1;
                }
            }

            g.SetSatisfactionCount(numObjectsInWorld);
        }
    }
    /// <summary>
    /// Recounts only the Have goals the new object could affect: those with its prefab name, and
    /// those whose category it carries.
    /// </summary>
    public static void HaveObjects(DrawnObject newObj) //Causes all "Have" goals to be re-checked
    {
        if (!ProgressAllowed)
            return;

        HaveObjects(newObj.Definition.PrefabName, DrawnObject.DrawnObjectLists[newObj.Definition], StarGoals);
        HaveObjects_CategoryBased(newObj, StarGoals);
    }
    /// <summary>
    /// Sets each matching Have goal to the full count of qualifying objects in allOfThisType, not
    /// to a count of new ones.
    /// </summary>
    private static void HaveObjects(string prefabNameOfObject, List<DrawnObject> allOfThisType, IEnumerable<Goal> goalsToCheck)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;

            if (g.GoalType != GameActionTypeID.Have)
                continue;
            if (g.PrefabName != prefabNameOfObject)
                continue;

            int numObjectsInWorld = 0;
            foreach (DrawnObject obj in allOfThisType)
            {
                if (!obj.Dead && !obj.IsIcon && obj.State != MatchStateID.Keyhole)
                    numObjectsInWorld += 1;
            }

            g.SetSatisfactionCount(numObjectsInWorld);
        }
    }
    /// <summary>
    /// Only Have goals with a category the new object carries are recounted, over every object
    /// listed under that category.
    /// </summary>
    private static void HaveObjects_CategoryBased(DrawnObject newObj, IEnumerable<Goal> goalsToCheck)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;

            if (g.GoalType != GameActionTypeID.Have)
                continue;

            if (g.TargetCategory == CategoryID.NONE)
                continue;

            if (!newObj.HasCategory(g.TargetCategory))
                continue;

            // A category the object carries but that has no object list is reported, and that goal
            // is left unchanged.
            if (!DrawnObject.CategoryObjects.ContainsKey(g.TargetCategory))
            {
                GuiManager.ErrorMessage(string.Format("Checking goal {0} for targetCategory {1} which the new object {2} has, but DrawnObject.CateogryObjects doesn't have a list of those category objects!",
                    g, g.TargetCategory, newObj));
                continue;
            }

            List<DrawnObject> allObjectsWithThisCategory = DrawnObject.CategoryObjects[g.TargetCategory];
            int numObjectsInWorld = 0;
            foreach (DrawnObject obj in allObjectsWithThisCategory)
            {
                if (!obj.Dead && !obj.IsIcon && obj.State != MatchStateID.Keyhole)
                    numObjectsInWorld += 1;
            }

            g.SetSatisfactionCount(numObjectsInWorld);
        }
    }
    #endregion

    #region AlreadyTriggered
    /// <summary>
    /// Unlike the other updates, this one reads the fog goals rather than the star goals.
    /// </summary>
    public static void DragonPowerChanged()
    {
        if (!ProgressAllowed)
            return;

        DragonPowerChanged(FogGoals);
    }
    private static void DragonPowerChanged(IEnumerable<Goal> goalsToCheck)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != GameActionTypeID.DragonPower && g.GoalType != GameActionTypeID.PremiumLand && g.GoalType != GameActionTypeID.PremiumLand2 && g.GoalType != GameActionTypeID.PremiumLand3)
                continue;

            // DragonPower and all three PremiumLand goal types track the total dragon power as an
            // absolute count.
            g.SetSatisfactionCount(DrawnObject.TotalDragonPower);
        }

        // In a home area with a camp profile set, the friend service gets the new dragon power
        // only when it differs from the stored value; the other stats are passed back from the
        // user model, and both callbacks do nothing.
        if (Game.InAHomeArea && BrataRen.MergeDragons.LorraVex.GetFriendService().HasCampProfileBeenSet())
        {
            GGUserModel.Player myUser = BrataRen.MergeDragons.LorraVex.GetFriendService().GetMyUserModel();
            if (myUser.DragonPower != DrawnObject.TotalDragonPower)
            {
                ISocialModuleFriendService friendService = BrataRen.MergeDragons.LorraVex.GetFriendService();
                friendService.SetUserStats(DrawnObject.TotalDragonPower, myUser.StarCount, myUser.Score, Monster.GetTotalDragonsDiscovered(), myUser.BestLevelId, () => { }, () => { });
            }
        }
    }

    /// <summary>
    /// Sets every incomplete Score goal to the current level's point total, so a goal reads the
    /// points as they are now, not a sum of gains.
    /// </summary>
    public static void ScoreUpdated()
    {
        if (!ProgressAllowed)
            return;

        ScoreUpdated(StarGoals);
    }
    public static void ScoreUpdated(IEnumerable<Goal> goalsToCheck)
    {
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != GameActionTypeID.Score)
                continue;

            g.SetSatisfactionCount(Game.Instance.CurrentLevel.Points);
        }
    }
    #endregion

    #region Level Completed
    /// <summary>
    /// Counts the objects in the list that lack Component_FilledWithDeath. If the count reaches the
    /// level's LevelCompletion_PrefabAmount, the level completes and any open tome tip closes.
    /// Example: with an amount of 3 and four objects, one of them filled with death, the count is 3
    /// and the level completes.
    /// </summary>
    public static void CheckForLevelCompletion(List<DrawnObject> allOfThisType)
    {
        if (!ProgressAllowed)
            return;

        int num = 0;
        foreach (DrawnObject obj in allOfThisType)
        {
            if (obj.GetComponent<Component_FilledWithDeath>() == null)
                num += 1;
        }

        if (num < Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabAmount)
            return;

        Game.Instance.LevelCompleted();

        HideTomeTip();
    }

    private static void HideTomeTip()
    {
        if (Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent != null && Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing)
            Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.m_transitioner.Hide();
    }
    #endregion

    /// <summary>
    /// Resets the active star goals and the fog goals, plus each goal chain the level data has.
    /// </summary>
    public static void ResetCurrentGoals()
    {
        LevelData data = Game.Instance.CurrentLevel.Data;

        foreach (Goal goal in data.ActiveStarGoals)
            goal.Reset();
        foreach (Goal goal in Game.Instance.CurrentLevel.FogGoals.Values)
            goal.Reset();

        if (data.HasGoalChainA)
        {
            foreach (Goal goal in data.GoalChainA)
                goal.Reset();
        }
        if (data.HasGoalChainB)
        {
            foreach (Goal goal in data.GoalChainB)
                goal.Reset();
        }
        if (data.HasGoalChainC)
        {
            foreach (Goal goal in data.GoalChainC)
                goal.Reset();
        }
    }

    /// <summary>
    /// Only runs when the level has no active star goals yet, so restoring from save data never
    /// overwrites goals already in play.
    /// </summary>
    public static void InitActiveGoalsWithSaveFileData(string levelID)
    {
        LevelData levelData = LevelDataManager.LevelData[levelID];
        if (levelData.ActiveStarGoals == null || levelData.ActiveStarGoals.Count == 0)
        {
            SaveData_Level level = Level.LoadSaveFileWithID(levelID);
            if (level != null)
            {
                foreach (SaveData_Goal saveGoal in level.m_goals)
                {
                    // Saved goals are matched to the level's goals by local ID, and a saved ID
                    // with no matching goal is ignored.
                    if (levelData.AllGoalsIDMap != null && levelData.AllGoalsIDMap.ContainsKey(saveGoal.m_localID)) //the goal could be missing if the level save file and the goal data are out of sync
                        levelData.AllGoalsIDMap[saveGoal.m_localID].InitFromSaveData(saveGoal);
                }
            }
            // Called even when no save file exists, so a level still gets an active goal set
            // chosen from its chains.
            levelData.TryUpdateActiveGoalSetIfChainsExist();
        }
    }
}
