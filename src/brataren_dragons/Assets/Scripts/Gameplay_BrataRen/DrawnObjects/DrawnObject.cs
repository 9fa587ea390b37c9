/*
 * Runs a merge from start to finish. A partner search fills the partner list, and TryActivateMatch
 * moves the leader and its partners into the Matching state and records stats. For normal levels
 * it also splits the input count into output counters. Each update, partners swoop toward the
 * leader. Once every partner reports that it has arrived, the leader destroys them and itself. It
 * then creates the main output, chance drops, extra and bonus outputs, and leftover copies of the
 * input. Dragon-power text, celebrations, particles, sound and HUD expressions follow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using SRF;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons;

public partial class DrawnObject : MonoBehaviour, IComparable
{
  private void ReleaseMatchReservation()
  {
    // A reservation in an unexpected state is only logged; the highlight, the potential-match
    // animation and the state are still reset to Idle.
    if (MatchState != MatchStateID.ReservedForMatch && MatchState != MatchStateID.ReservedForMatchRecheck && MatchState != MatchStateID.Death)
      GuiManager.ErrorMessage("Releasing " + name + " from a match reservation, but it wasn't in the reserved state. It was " + MatchState);

    this.RemoveHighlight();
    ObjectAnim.StopPotentialMatch(this);
    SetMatchState(MatchStateID.Idle);
  }

  public bool TryActivateMatch()
  {
    if (!Definition.Matchable || DEBUG.DisableMatching)
      return false;

    if (m_matchPartners == null)
      return false;

    // The leader targets itself, while each partner targets the leader, so every member of the
    // group shares one swoop destination.
    SetToMatchingState(this);

    foreach (var item in m_matchPartners)
    {
      ObjectAnim.StopPotentialMatch(item);
      item.SetToMatchingState(this);
    }

    var totalMatchInputs = m_matchPartners.Count + 1;

    m_matchInputOverflowPast3 = totalMatchInputs - 3;

    // Counts complete groups of five, e.g. 7 inputs gives 1 and 10 inputs gives 2.
    var num5match = totalMatchInputs / 5;

    if (num5match > 0)
      GameActionHandler.RegisterAction(GameActionTypeID.Match5Groups, this, num5match);

    // These counters are reset before tallying, so values from an earlier match are not reused. In
    // score-puzzle areas they stay at zero, so no extra, bonus or leftover objects are created
    // there.
    m_bonusMatchOutputsFrom5Matches = 0;
    m_extraMatchTriples = 0;
    m_matchObjectRemainders = 0;

    if (Definition.Rarity.Rareness != RarityID.Common)
      GGAnalyticsHelper.SendMergeEvent(Game.Instance.CurrentLevel.ID, Definition, (long)GUID, totalMatchInputs, ChainReactionDepth, Game.InAHomeArea);

    LevelUtils.Stats.mergeCount += 1;

    // A nonzero depth means the leader was itself produced by a match, so this merge counts as a
    // combo.
    if (ChainReactionDepth > 0)
    {
      LevelUtils.Stats.comboCount += 1;
      GameActionHandler.RegisterAction(GameActionTypeID.MatchCombo, this, ChainReactionDepth);
    }

    if (Game.InAnEventArea_Type2_ScorePuzzle)
      return true;

    TryActivateMatch_TallyMergeOutputs_NormalLevel(totalMatchInputs);
    return true;
  }

  /// <summary>
  /// Splits the input count into whole triples, five-groups and leftovers. For example, 3 inputs
  /// gives 1 triple, reduced to 0 extras. 5 inputs gives 1 bonus output and 0 extras. 8 inputs goes
  /// 5 then 3, giving 1 bonus and 1 extra. 4 inputs gives 0 extras and 1 leftover. The counts 6, 7
  /// and 9 are handled directly as two or three triples.
  /// </summary>
  void TryActivateMatch_TallyMergeOutputs_NormalLevel (int totalMatchInputs)
  {
    while (totalMatchInputs > 0)
    {
      if (totalMatchInputs == 9)
      {
        m_extraMatchTriples += 3;
        totalMatchInputs = 0;
      }
      else if (totalMatchInputs == 7)
      {
        m_extraMatchTriples += 2;
        m_matchObjectRemainders = 1;
        totalMatchInputs = 0;
      }
      else if (totalMatchInputs == 6)
      {
        m_extraMatchTriples += 2;
        totalMatchInputs = 0;
      }
      else if (totalMatchInputs >= 5)
      {
        m_bonusMatchOutputsFrom5Matches++;
        m_extraMatchTriples++;
        totalMatchInputs -= 5;
      }
      else if (totalMatchInputs >= 3)
      {
        m_extraMatchTriples++;
        totalMatchInputs -= 3;
      }
      else
      {
        // Assigned rather than added, because this branch ends the loop.
        m_matchObjectRemainders = totalMatchInputs;
        totalMatchInputs = 0;
      }
    }
    //THIS MEANS A 3X MATCH OF OBJECTS CREATES AN OBJECT, AND THEN WE ADD THE OBJECTS THAT FOLLOW - MAKES PER-OBJECT MATH EASY(-ISH?)
    m_extraMatchTriples--;
  }

  public void SetToMatchingState(DrawnObject matchLeaderTarget)
  {
    m_matchTarget = matchLeaderTarget;

    SetMatchState(MatchStateID.Matching);

    if (OnMergeStart != null)
      OnMergeStart(this);
  }

  private void Update_Matching()
  {
    if (IsMatchLeader)
      Update_Matching_CheckForFinaleReadiness();
    else
      Update_Matching_MatchSlaveUpdate();
  }

  private void Update_Matching_MatchSlaveUpdate()
  {
    if (m_readyToBeDestroyedOnMatchComplete)
      return;

    // Each frame the partner covers a fixed fraction of the remaining offset, scaled by
    // deltaTime*60, so the motion is frame-rate independent.
    var dist = Vector2.Distance(Position2D, m_matchTarget.Position2D);
    var targetOff = m_matchTarget.Position2D - Position2D;

    //NEEDS TO BE PERCENT OF TARGET SO LONG IT ACTUALLY GETS THERE
    targetOff = targetOff * k_MatchSwoopDistanceRatioToCoverPer60thSecond * (Time.deltaTime * 60);

    // A proportional step only approaches the target, so the tolerance ends the swoop. The partner
    // is then flagged ready and left in place rather than moved.
    if (targetOff.magnitude + k_SwoopDistanceTolerance >= dist)
      m_readyToBeDestroyedOnMatchComplete = true;
    else
    {
      var pos = Position2D + targetOff;

      SetRootPosition(pos.x, pos.y);
    }
  }

  private void Update_Matching_CheckForFinaleReadiness()
  {
    // The leader waits until every partner is ready; a single unfinished partner postpones the
    // finale to a later update.
    if (m_matchPartners != null && m_matchPartners.Count > 0)
    {
      foreach (var item in m_matchPartners)
        if (!item.m_readyToBeDestroyedOnMatchComplete)
          return;

      while (m_matchPartners.Count > 0)
      {
        var lastObj = m_matchPartners.PopLast();

        lastObj.DestroyDrawnObject(DeathReasonID.SlaveMatched);
      }
    }

    // Position, depth and chain origin are captured first because they are used after the leader
    // is destroyed below. The origin is inherited from the chain, or else this object's own GUID.
    Vector2 createPoint = Position2D;
    var currentChainDepth = ChainReactionDepth;
    var originGuid = (MatchChainOriginatorGuid != 0) ? MatchChainOriginatorGuid : GUID;

    var prefabsToCreate = Definition.GetMatchOutputList();

    if (prefabsToCreate.Count == 0)
    {
      GuiManager.ErrorMessage("Match Outputs for matching [" + Definition.PrefabName + "] has zero elements! Killing this object.");
      DestroyDrawnObject(DeathReasonID.Error);
      return;
    }

    // The first entry of the output list becomes the main output; the remaining entries are
    // created later as chance drops.
    var nextTypeToCreate = prefabsToCreate[0];

    if (!MatchObjectDefinition.Definitions.ContainsKey(nextTypeToCreate))
      return;

    GameActionHandler.RegisterAction(GameActionTypeID.Match, this, 1);

    ChainMatchInfo.MasterCreatedAMatch(this, Definition.PrefabName);

    DestroyDrawnObject(DeathReasonID.MasterMatched);


    // Reset here so the power total counts only this match: the main output, chance drops and
    // extra outputs all add to it before the delta is computed.
    m_dragonPowerCreatedInMatch = 0;
    var newObject = CreateAtPointAndSwoopToFreeCell(nextTypeToCreate, createPoint);

    m_dragonPowerCreatedInMatch += newObject.Definition.DragonPower;

    newObject.ChainReactionDepth = currentChainDepth + 1;

    prefabsToCreate.RemoveAt(0);
    newObject.MatchChainOriginatorGuid = originGuid;
    newObject.CreatedByMatch = true;
    newObject.WasTheMasterMatchOutput = true;
    ChainMatchInfo.MatchOutputCreated(newObject);

    ObjectAnim.PlayNewObjectAppear(newObject, true);

    CreateMatchParticlesFor(newObject);
    newObject.PlayMatchCreatedSound();

    newObject.MasterCreatedByMatch = true;

    // A monster output inherits the leader monster's first name.
    if (newObject.IsAMonster && IsAMonster && AsMonster.FirstName != string.Empty)
        newObject.AsMonster.FirstName = AsMonster.FirstName;


    if (!Game.InAnEventArea_Type2_ScorePuzzle)
    {
      Update_Matching_HandleChanceDrops(originGuid, currentChainDepth, prefabsToCreate, createPoint);
    }

    // This runs in score-puzzle areas too, but the counters tallied there are zero.
    Update_Matching_HandleExcessInputs(originGuid, currentChainDepth, newObject, Definition);

    ChainMatchInfo.MatchLeaderRetired(this);

    // Called after all drops and extra outputs are created, so the created-power total is
    // complete.
    HandletDragonPowerDeltaForCurrentMatch(newObject);

    newObject.MatchCreated_HandleSpecialCelebrations();

    MatchCreated_UpdateEzraHUD(newObject);
  }

  private static void MatchCreated_UpdateEzraHUD(DrawnObject createdObject)
  {
    // Level-based choices come first: 4 to 7 picks randomly between Excited and Surprised, and 8
    // or more picks Impressed. The monster and combo checks come after them. Levels below 4 with
    // no monster and no combo change nothing.
    var newItemLevel = createdObject.Definition.ItemLevel;

    if (newItemLevel >= 4 && newItemLevel <= 7)
    { //LOW-MID-ISH
      if (InLevel_UIEventHandler.Exists)
        InLevel_UIEventHandler.Instance.ezraHud.SetExpression(new[] { GGEzraHud.Expression.Excited, GGEzraHud.Expression.Surprised }.Random(), 0.5f);
    }
    else if (newItemLevel >= 8)
    { //HIGH
      if (InLevel_UIEventHandler.Exists)
        InLevel_UIEventHandler.Instance.ezraHud.SetExpression(GGEzraHud.Expression.Impressed, 1);
    }

    if (createdObject.IsAMonster)
    { //MONSTERS!
      if (InLevel_UIEventHandler.Exists)
        InLevel_UIEventHandler.Instance.ezraHud.SetExpression(new[] { GGEzraHud.Expression.Excited, GGEzraHud.Expression.Happy }.Random(), 0.70f);
    }

    // The output depth is the leader depth plus one, so a value above 1 means the leader came from
    // an earlier match in the chain.
    if (createdObject.ChainReactionDepth > 1)
    { //COMBO!
      if (InLevel_UIEventHandler.Exists)
        InLevel_UIEventHandler.Instance.ezraHud.SetExpression(GGEzraHud.Expression.Excited, 0.5f);
    }

    if (Game.InAnEventArea || Game.InAHomeArea)
      Singleton<GGProgressionDupeController>.Instance.CreateCase(createdObject);
  }

  private void MatchCreated_HandleSpecialCelebrations()
  {
    if (!Game.InLevelOrHome)
      return;

    if (!InLevel_UIEventHandler.Exists)  //NEEDED FOR LATE-BINDING CINEMATIC CONTROLS
      return;

    // Only the first matching case is celebrated, in this order: the object is a Wonder, its loot
    // bundle holds a Wonder, it is a level-6 Nest, or its bundle holds a tier-2 nest.
    if (HasCategory(CategoryID.Wonders))
      MatchCreated_CelebrateSpecialObject(Definition, ScriptLocalization.Script.MadeWonder, 3.5f, false);
    else if (m_customLootBundle != null && m_customLootBundle.CheckContentsFor_Category(CategoryID.Wonders))
    {
      var wonderDef = m_customLootBundle.CheckContentsFor_Category_AndGetDef(CategoryID.Wonders);

      MatchCreated_CelebrateSpecialObject(wonderDef, ScriptLocalization.Script.MadeWonder, 3.5f, false);
    }
    else if (HasCategory(CategoryID.Nests) && Definition.ItemLevel == 6)
      MatchCreated_CelebrateSpecialObject(Definition, ScriptLocalization.Script.MadeT2Nest, 2f, true);
    else if (m_customLootBundle != null && m_customLootBundle.CheckContentsFor_Tier2Nest())
    {
      var nestDef = m_customLootBundle.CheckContentsFor_Tier2Nest_AndGetDef();
      MatchCreated_CelebrateSpecialObject(nestDef, ScriptLocalization.Script.MadeT2Nest, 2f, true);
    }
  }

  private void MatchCreated_CelebrateSpecialObject(MatchObjectDefinition definitionOfCelbratedObject, string victoryTextKey, float zoomAmount, bool addLabelWithItemName)
  {
    if (definitionOfCelbratedObject == null)
    {
      GuiManager.ErrorMessage("Trying to celebrate a created object, but the definition passed to MatchCreated_CelebrateSpecialObject() was null. Running in: " + this.name);
      return;
    }

    if (addLabelWithItemName)
      this.SetLabel(definitionOfCelbratedObject.Name);

    CameraManager.Instance.SetFollowTarget(this, true);
    InLevel_UIEventHandler.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position, null, false, 1, zoomAmount);
    InLevel_UIEventHandler.Instance.GGCinematicController.EndCinematic(k_FlyToUISpeed_ScreenCoveredPerSecond);

    Singleton<Globals>.Instance.WaitThenDo(k_secondsTimeoutAfterTapToActivateBeforeDoubleTapSendsDragon, () =>
    {
      InLevel_UIEventHandler.Instance.ShowVictoryAnimation(victoryTextKey);
    }, true);

    // The center is captured once, so all three delayed texts appear at the same spot even if the
    // object moves or is gone.
    var localCenter = DrawnCenter;

    Singleton<Globals>.Instance.WaitThenDo(5, () =>
    {
      FloatingText.CreateCelebrationText(localCenter);
    }, true);

    Singleton<Globals>.Instance.WaitThenDo(6.5f, () =>
    {
      FloatingText.CreateCelebrationText(localCenter);
    }, true);

    Singleton<Globals>.Instance.WaitThenDo(8, () =>
    {
      FloatingText.CreateCelebrationText(localCenter);
      AttachParticles(PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), k_FlyToUISpeed_ScreenCoveredPerSecond);

    }, true);
  }

  private void HandletDragonPowerDeltaForCurrentMatch(DrawnObject newObject)
  {
    int powerCreated = 0;

    // Example: 3 inputs of power 2 consume 6; if the outputs created total 10 power, the text
    // shows 4. A zero or negative delta shows nothing.
    var m_dragonPowerConsumedInMatch = 0 + (NumItemsUsedInMatch * Definition.DragonPower);

    powerCreated = m_dragonPowerCreatedInMatch - m_dragonPowerConsumedInMatch;

    if (powerCreated <= 0)
      return;

    Singleton<Globals>.Instance.Specific_ThrowDragonPowerFloatingText(newObject, powerCreated);
  }

  private DrawnObject Update_Matching_HandleChanceDrops(ulong matchOriginatorGuid, int originatorChainDepth, List<string> prefabsToCreate, Vector2 creationPoint)
  {
    // The first created object that has a LootOrb component becomes the orb target passed to every
    // later creation. The method returns the first created object, or null for an empty list.
    var orbTarget = (LootOrb)null;
    var lastObj = (DrawnObject)null;
    var firstObj = (DrawnObject)null;

    foreach (var prefabName in prefabsToCreate)
    {
      lastObj = CreateAtPointAndSwoopToFreeCell(prefabName, creationPoint, orbTarget);
      lastObj.ChainReactionDepth = originatorChainDepth + 1;
      lastObj.MatchChainOriginatorGuid = matchOriginatorGuid;
      lastObj.CreatedByMatch = true;

      if (firstObj == null)
        firstObj = lastObj;

      ChainMatchInfo.MatchOutputCreated(lastObj);

      m_dragonPowerCreatedInMatch += lastObj.Definition.DragonPower;

      if (orbTarget == null)
        orbTarget = lastObj.GetComponent<LootOrb>();
    }

    return firstObj;
  }

  private void Update_Matching_HandleExcessInputs(ulong matchOriginatorGuid, int originatorChainDepth, DrawnObject matchOutput, MatchObjectDefinition definitionOfMatchInputs)
  {
    var creationPoint = matchOutput.Position2D;

    // Each extra triple and each five-group bonus re-runs the input definition's full output list
    // at the main output's position.
    for (int i = 0; i < m_extraMatchTriples; i++)
      Update_Matching_HandleChanceDrops(matchOriginatorGuid, originatorChainDepth, definitionOfMatchInputs.GetMatchOutputList(), creationPoint);

    for (int i = 0; i < m_bonusMatchOutputsFrom5Matches; i++)
    {
      var dropped = Update_Matching_HandleChanceDrops(matchOriginatorGuid, originatorChainDepth, definitionOfMatchInputs.GetMatchOutputList(), creationPoint);
      TreatAsBonusDrop(dropped);

      if (Game.InAHomeArea || Game.InAnEventArea)
        Singleton<GGProgressionDupeController>.Instance.CreateCase(dropped);

      GameActionHandler.RegisterAction(GameActionTypeID.Match5Plus, this, 1);
    }

    for (int i = 0; i < m_matchObjectRemainders; i++)
    {
      // Leftovers are copies of the input type and are not added to the dragon-power total.
      var lastObj = CreateAtPointAndSwoopToFreeCell(definitionOfMatchInputs.PrefabName, creationPoint);
      lastObj.IsLeftoverFromMatch = true;
      lastObj.MatchChainOriginatorGuid = matchOriginatorGuid;
      ChainMatchInfo.MatchOutputCreated(lastObj);
    }
  }

  public bool TryFindAndTriggerAnyMerges()
  {
    if (Definition.RequiresCellPlacement)
      CheckForMatchPartners();
    else
      CheckForMatchPartners_OffGrid();

    var madeAMatch = TryActivateMatch();

    return madeAMatch;
  }

  private void TreatAsBonusDrop(DrawnObject bonusDrop)
  {
    FloatingText.CreateInfoText(ScriptLocalization.Script.Bonus, InfoTextColorID.Green, bonusDrop);
  }

  public void PlayMatchCreatedSound()
  {
    if (Definition.SFX_UniqueAppearByMatchingSound == null)
      Singleton<AudioManager>.Instance.PlayAt_ItemLevelBased(Singleton<AudioManager>.Instance.SFX_Bundle_Match3_Object, BundlePlayTypeID.BasedOnItemLevel, DrawnObjectPosition, Definition.ItemLevel);
    else
      Singleton<AudioManager>.Instance.PlayAt(Definition.SFX_UniqueAppearByMatchingSound, DrawnObjectPosition);
  }

  private void TryPlayUniqueAppearSound()
  {
    if (Definition.SFX_UniqueAppearByMatchingSound != null)
    {
      Singleton<AudioManager>.Instance.PlayAt(Definition.SFX_UniqueAppearByMatchingSound, DrawnObjectPosition);
    }
  }

  public static void CreateMatchParticlesFor(DrawnObject obj)
  {
    var newObjParticles = Globals.CreateFromPrefabAt("ParticleRoot_MatchLow", obj.transform.position);
    var particleSystem = newObjParticles.GetComponent<ParticleSystem>();

    // Start size grows linearly with item level; the emit count is level squared minus one, e.g.
    // level 1 emits nothing and level 3 emits 8.
    particleSystem.startSize += (obj.Definition.ItemLevel - 1) * particleSystem.startSize * k_MatchSwoopDistanceRatioToCoverPer60thSecond;

    int levelEmitRatio = (obj.Definition.ItemLevel * obj.Definition.ItemLevel) - 1;

    if (levelEmitRatio > 0)
      particleSystem.Emit(levelEmitRatio);

    if (Game.InAHomeArea && obj.IsAMonster)
    {
      var shopParticles = Globals.CreateFromPrefabAt(PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), obj.transform.position);
      shopParticles.transform.parent = obj.LocalPositionAnimTarget.transform;
    }
  }
}
