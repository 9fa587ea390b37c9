/*
 * Shows the info panel for one world-map level or home area and starts play from it. ShowForLevel
 * is the entry point: it caches the level ID, world-map location and LevelData in three fields,
 * fills every label and icon through UpdateLevelInfo, shows the panel, decides whether the
 * rewarded-video button appears, and then applies challenge-level layout. Every private method and
 * click handler reads those cached fields, so ShowForLevel must have run first. Update keeps
 * watching energy so the rewarded-video button can disappear once the player can pay. The click
 * handlers open stacked one-button popups built from the same cached data.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_LevelInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Tints for the shared third-slot progress bar: LightBlue for a level's win progress toward a
    /// reward, DuskBlue for a home area's healed land.
    /// </summary>
    public static Color Color_ProgressBarLightBlue = new Color(0.714f, 0.612f, 1f, 1f);
    public static Color Color_ProgressBarDuskBlue = new Color(0.945f, 0.612f, 1f, 1f);

    #region Fields (Set in Inspector)

    /* Text */
    public UILabel Label_LevelName;
    public UILabel Label_CampName;
    public UILabel Label_LevelLength;

    /// <summary>
    /// These three arrays are parallel and indexed by slot 0 to 2, and ClearEggIcon always touches
    /// all three slots, so each array needs at least three entries. Slot 1 receives the first item
    /// shown, slot 0 the second and slot 2 the third.
    /// </summary>
    public GameObject[] EggIconObjects;
    public Component_NGUI_DrawnObjectIcon[] EggDrawnObjectIcons;
    public UILabel[] EggRarityLabels;
    public UILabel Label_NoIndigenousEggs;
    public UILabel Label_BestTime;
    public UILabel Label_HighScore;
    public UILabel Label_ItemsCollected;
    public UILabel Label_PlayButtonText;
    public UILabel Label_PlayButtonText_NoEnergyRing;
    public UILabel Label_Guaranteed;
    public GameObject Obj_LabelRewards;
    public GameObject Obj_LabelBestDragons;
    public GameObject DragonPowerIconObj;
    public GameObject ClockIconObj;

    public GameObject Slot3Container;
    public Component_NGUI_DrawnObjectIcon DrawnIcon3;
    public UISlider Slot3ProgressSlider;
    public UIWidget Slot3ProgressSliderWidget;

    /* Sprite */
    public GameObject EnergySpriteObj;
    public UILabel Label_EnergyCost;
    public Component_NGUI_UITransition Transitioner;
    public UIWidget CameraScreenOffsetWidthMarker;

    public GameObject RewardsLockIconObj;

    public Component_NGUI_DrawnObjectIcon VictoryChestIcon;
    public UILabel VictoryChestDescription;

    /// <summary>
    /// Re-enabled by UpdateLevelInfo on every show and hidden again by SetUpForChallengeLevel for
    /// challenge levels, so a panel reused after a challenge level comes back in its standard
    /// layout.
    /// </summary>
    public Transform[] StandardUI;
    public Component_NGUI_ChallengeUIHolder_v1 ChallengeLevelUI_v1;
    public Component_NGUI_ChallengeUIHolder_v2 ChallengeLevelUI_v2;
    public GameObject rewardedVideoButton;

    #endregion

    #region Fields (Hidden)

    /// <summary>
    /// Set together by ShowForLevel and then read by the methods below.
    /// </summary>
    string m_currentLevelID;
    WorldMapLocation m_currentLocation;
    LevelData m_currentLevelData;

    #endregion

    #region Public Methods

    /// <returns>null if the panel is not currently active.</returns>
    public string GetCurrentLevelID() {
        // The ID stays stored after the panel hides, so the activeInHierarchy check is what
        // produces the null.
        return gameObject.activeInHierarchy ? m_currentLevelID : null;
    }

    /// <summary>
    /// True if the LevelInfoPanel UI was last shown for the given level id and we're showing it right now.
    /// Used for some niche cases, like "if the player just beat this level, and then exited to the worldmap,
    /// make the panel pop up for them once the camera pans away from the level background the way it does
    /// when the player manually clicks a level".
    /// </summary>
    public bool IsShowingFor(string levelID) {
        return (levelID == m_currentLevelID) && Transitioner.IsShowing;
    }

    public void ShowForLevel ( string levelID )
    {
        m_currentLevelID = levelID;
        m_currentLocation = Singleton<WorldMapManager>.Instance.GetLocationForLevelID( levelID );
        m_currentLevelData = LevelDataManager.LevelData[levelID];

        // Every label is filled before Transitioner.Show is called.
        UpdateLevelInfo();

        Transitioner.Show( false );
        // The reset runs before rvChaliceWatchCount is read below, so activeAds is computed from
        // the count as it stands after the reset.
        Game.Instance.player.ResetRvChaliceCount();
        bool enabled = MergeDragonsAppConfig.REWARDED_VIDEO_ENABLED;
        int energy = Currencies.CurrencyAmounts[CurrencyID.Energy];
        // activeAds is the number of rewarded videos still allowed today: the daily threshold
        // minus the number already watched.
        int activeAds = MergeDragonsAppConfig.RV_CHALICE_DAILY_THRESHOLD- Game.Instance.player.rvChaliceWatchCount;
        bool IsNotEnoughEnergy = energy < GetCost();
        bool IsEnoughForOverallAds = (energy + (activeAds * MergeDragonsAppConfig.RV_CHALICE_REWARD)) >= GetCost();
        // The button shows only when rewarded video is enabled, current energy is below the cost,
        // and watching the remaining ads would cover the gap. For example, with a threshold of 3,
        // one watch so far, a reward of 5, energy 2 and cost 10: activeAds is 2, 2 < 10, and 2 + 2
        // * 5 = 12 >= 10, so the button shows. With energy 10 it stays hidden.
        bool LevelReward = enabled && IsNotEnoughEnergy && IsEnoughForOverallAds;
        rewardedVideoButton.SetActive(LevelReward);
        // Runs last because it overrides what UpdateLevelInfo just set: it hides StandardUI and
        // replaces the play-button text for challenge levels.
        SetUpForChallengeLevel(m_currentLevelData.IsChallenge);
    }
    #endregion
    /// <summary>
    /// Hides the rewarded-video button as soon as energy reaches the current cost. It never shows
    /// the button again; only ShowForLevel can do that.
    /// </summary>
    private void Update()
    {
        if (rewardedVideoButton != null &&rewardedVideoButton.activeSelf)
        {
            if (!(Currencies.CurrencyAmounts[CurrencyID.Energy] < GetCost()))
            {
                rewardedVideoButton.SetActive(false);
            }
        }

    }
    
    #region Instance Methods

    void SetUpForChallengeLevel(bool isChallengeLevel)
    {
        // The config flag chooses the layout. For a challenge level exactly one holder is active;
        // for any other level both are hidden and nothing else changes.
        bool playVersion1 = !MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE;

        ChallengeLevelUI_v1.gameObject.SetActive(isChallengeLevel && playVersion1);
        ChallengeLevelUI_v2.gameObject.SetActive(isChallengeLevel && !playVersion1);

        if (isChallengeLevel)
        {
            foreach (var trans in StandardUI)
            {
                trans.gameObject.SetActive(false);
            }

            Label_PlayButtonText.text = I2.Loc.ScriptLocalization.Script.Challenge_PlayChallenge;

            if (playVersion1)
            {
                ChallengeLevelUI_v1.Init(m_currentLevelData);
            }
            else
            {
                ChallengeLevelUI_v2.Init(m_currentLevelData);
            }
            
        }
    }
    /// <summary>
    /// StandardUI is re-enabled first because a previous challenge level may have hidden it.
    /// SetEggIconsOrBestDragons runs before SetVictoryChests, which rescales the egg icons and
    /// moves their container through SetIconPositions.
    /// </summary>
    void UpdateLevelInfo() {
        foreach(var trans in StandardUI) {
            trans.gameObject.SetActive(true);
        }
        SetLevelName();
        SetEggIconsOrBestDragons();
        SetTimeOrDragonPower();
        SetLandHealedOrWinProgressToReward();
        SetHighScore();
        SetVictoryChests();

		// A positive energy cost picks the play label that has the energy ring. Only the chosen
		// label is shown and given text.
		bool isAreaDiscovered = m_currentLevelData.EnergyCost > 0;

		UILabel playText = (isAreaDiscovered) ? Label_PlayButtonText : Label_PlayButtonText_NoEnergyRing;
		Label_PlayButtonText.gameObject.SetActive( isAreaDiscovered );
		Label_PlayButtonText_NoEnergyRing.gameObject.SetActive( !isAreaDiscovered );

        // The text is chosen in this order: an existing save file gives Continue, otherwise a past
        // completion gives Play Again, otherwise Play.
        if( Level.LevelSaveFileExists( m_currentLevelID ) ) {
            playText.text = I2.Loc.ScriptLocalization.Script.Level_Continue;
        }else if(m_currentLevelData.EverCompleted )
        {
            playText.text = I2.Loc.ScriptLocalization.Script.Level_PlayAgain;
        } else {
            playText.text = I2.Loc.ScriptLocalization.Script.Level_Play;
        }

        // The displayed cost comes from GetCost, so it includes the save-file surcharge and the
        // cap.
        SetCost(GetCost());
    }
    void SetLevelName() {
        string levelName = string.Empty;
        // A location without a text toggler leaves the name as an empty string.
        if ( m_currentLocation.TextToggler_LevelName != null ) {
            levelName = m_currentLocation.TextToggler_LevelName.GetText();
        }
        // Visibility follows IsALevel and IsAHomeArea separately. The text goes to the camp label
        // for home areas and to the level label in every other case.
        Label_LevelName.gameObject.SetActive(m_currentLevelData.IsALevel);
        Label_CampName.gameObject.SetActive(m_currentLevelData.IsAHomeArea);

        if(m_currentLevelData.IsAHomeArea) {
            Label_CampName.text = levelName;
        } else {
            Label_LevelName.text = levelName;
        }
    }

    void SetHighScore() {
        // A level shows its high score only after it has been completed, and " - " before that. A
        // home area shows its running score, or "0" when it has no stats yet.
        if(m_currentLevelData.IsALevel) {
            Label_HighScore.text = (m_currentLevelData.EverCompleted)
                                        ? Globals.FormatWithCommas(m_currentLevelData.HighScore)
                                        : " - ";
        } else {
            Label_HighScore.text = (m_currentLevelData.HomeStats == null)
                                        ? "0"
                                        : Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_runningScore);
        }
    }
    /// <summary>
    /// Label_BestTime does double duty. It shows dragon power for a home area and the best time for
    /// a level, and the icon beside it is swapped to match.
    /// </summary>
    void SetTimeOrDragonPower() {
        ClockIconObj.SetActive(!m_currentLevelData.IsAHomeArea);
        DragonPowerIconObj.SetActive(m_currentLevelData.IsAHomeArea);
        if(m_currentLevelData.IsAHomeArea) {
            Label_BestTime.text = (m_currentLevelData.HomeStats != null )
                                        ? m_currentLevelData.HomeStats.m_dragonPower.ToString()
                                        : "0";
        } else {
            Label_BestTime.text = (m_currentLevelData.EverCompleted)
                                        ? Timer.GetDisplayString(m_currentLevelData.BestTime, false)
                                        : " - ";
        }
    }

    /// <summary>
    /// Starts from the base energy cost. When a save file exists, a paid level adds one per exit
    /// without finishing and a free level stays at 0. The result is then capped at the energy cap.
    /// For example, base 5 with 2 such exits gives 7, which becomes 6 if the cap is 6.
    /// </summary>
    int GetCost() {
        int cost = m_currentLevelData.EnergyCost;

        if( Level.LevelSaveFileExists( m_currentLevelID ) ) {
            if( m_currentLevelData.EnergyCost > 0 ) {
                cost = m_currentLevelData.EnergyCost + m_currentLevelData.TimesExitedWithoutEnd;
            } else {
                cost = 0;
            }
        }

        // Cap cost to max possible energy
        int maxEnergy = Currencies.CurrencyCaps[CurrencyID.Energy];
        return Mathf.Min( cost, maxEnergy );
    }
    /// <summary>
    /// A cost of 0 or less hides the energy sprite, and the label text is left as it was.
    /// </summary>
    void SetCost(int cost) {
        if( cost > 0 ) {
            EnergySpriteObj.SetActive( true );
            Label_EnergyCost.text = cost.ToString();
        } else {
            EnergySpriteObj.SetActive( false );
        }
    }

    /// <summary>
    /// Slot 3 is shared. A home area with stats shows healed land out of total land, a level with
    /// progress rewards shows wins toward the next reward, and in any other case the slot is
    /// hidden. For example, 3 healed and 1 unhealed gives "3 / 4" and a slider value of 0.75.
    /// </summary>
    void SetLandHealedOrWinProgressToReward() {
        if(m_currentLevelData.IsAHomeArea) {
            if(m_currentLevelData.HomeStats != null) {
                Slot3Container.SetActive(true);
                DrawnObject.CreateIcon_ForNGUI("HomeInfo_HealLand", DrawnIcon3, false);
                Slot3ProgressSliderWidget.color = Color_ProgressBarDuskBlue;
                int totalLand = m_currentLevelData.HomeStats.m_healedLand + m_currentLevelData.HomeStats.m_unhealedLand;
                // Both operands are cast to float so the division does not truncate; integer 3 / 4
                // would give 0.
                float value = (float)m_currentLevelData.HomeStats.m_healedLand / (float)totalLand;
                Label_ItemsCollected.text = m_currentLevelData.HomeStats.m_healedLand + " / " + totalLand;
                Slot3ProgressSlider.value = value;
                // ForceUpdate applies the new slider value right away instead of waiting for
                // NGUI's next update.
                Slot3ProgressSlider.ForceUpdate();
            } else {
                Slot3Container.SetActive( false );
            }
        } else {
            if(m_currentLevelData.HasProgressRewards) {
                Slot3Container.SetActive(true);
                DrawnObject.CreateIcon_ForNGUI(m_currentLevelData.GetProgressRewardPrefab(), DrawnIcon3, false);
                Slot3ProgressSliderWidget.color = Color_ProgressBarLightBlue;
                Label_ItemsCollected.text = m_currentLevelData.GetProgressToProgressReward() + " / " + m_currentLevelData.GetTotalWinsNeededForThisProgressReward() + " " + I2.Loc.ScriptLocalization.Script.Level_Wins;
                Slot3ProgressSlider.value = m_currentLevelData.GetProgressPercentToProgressReward();
                Slot3ProgressSlider.ForceUpdate();
            } else {
                Slot3Container.SetActive( false );
            }
        }
    }

    /// <summary>
    /// True only when retention chests are enabled, level data is present, the entry is a level
    /// rather than a home area, rewards are unlocked, and a free reward egg exists. This decides
    /// whether the victory chest appears and which egg-icon layout is used.
    /// </summary>
    bool IsFreeRewardEggAvailable() {
        return (MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED && m_currentLevelData != null && m_currentLevelData.IsALevel && !RewardsLocked() && m_currentLevelData.FreeRewardEgg != null);
    }

    /// <summary>
    /// When no chest applies, the egg icons use the upper layout at double scale. Otherwise they
    /// drop to the lower layout at normal scale, and the chest for the current tier is drawn beside
    /// them.
    /// </summary>
    void SetVictoryChests() {
        // Hide all chest stuff if its not live or enabled
        if(!IsFreeRewardEggAvailable()) {
            VictoryChestIcon.gameObject.SetActive(false);
            SetIconPositions( true );
            return;
        }
        SetIconPositions( false );
        // Calculate chest information
        VictoryChestIcon.gameObject.SetActive(true);
        // The chest shown is the entry in this level's TimedChests_BasicSize at the manager's
        // current tier index.
        string chestName = m_currentLevelData.TimedChests_BasicSize[ BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.GetCurrentTierIndex() ];
        MatchObjectDefinition chestDef = MatchObjectDefinition.Definitions[chestName];
        DrawnObject.CreateIcon_ForNGUI(chestDef.PrefabName, VictoryChestIcon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ );

        // The chest is full opacity when there is free space and half opacity when there is not.
        // The same check switches the label between the guaranteed and full texts.
        float alpha = ( BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.IsThereFreeSpace() ) ? 1f : 0.5f;

        if(BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.IsThereFreeSpace()) {
            Label_Guaranteed.text = I2.Loc.ScriptLocalization.Script.Chest_Guaranteed;
        } else {
            Label_Guaranteed.text = I2.Loc.ScriptLocalization.Script.Chest_Full;
        }

        // Fade if we have no space available
        SpriteRenderer[] sprites = VictoryChestIcon.GetComponentsInChildren<SpriteRenderer>(); 
        for(int i = 0; i < sprites.Length; i++) {
            Color col = sprites[i].color;
            sprites[i].color = new Color( col.r, col.g, col.b, alpha );
        }
        // The description is the chest's headline, then a new line, then its unlock duration
        // formatted from TimedUnlockSeconds.
        VictoryChestDescription.text = string.Format( "{0}\n{1}", chestDef.InfoPanelHeadlineText, BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.FormatTimeSpanWithUnits( System.TimeSpan.FromSeconds( chestDef.TimedUnlockSeconds ) ) );
    }

    /// <summary>
    /// In the upper layout the icons are scaled by 2 and the rewards container is anchored at
    /// offsets 312 to 374. In the lower layout the scale is 1 and the offsets are 171 to 233. Both
    /// layouts keep the container 62 units tall.
    /// </summary>
    void SetIconPositions( bool isUpper ) {
        foreach( GameObject obj in EggIconObjects ) {
            Component_NGUI_DrawnObjectIcon icon = obj.GetComponent<Component_NGUI_DrawnObjectIcon>();
            SetEggIconScale( icon, isUpper); 
       }
        UIWidget iconsContainer = Obj_LabelRewards.GetComponent<UIWidget>();
        if(isUpper) {
            // Both anchors are set against the bottom anchor's target, so the two offsets are
            // measured from the same reference.
            iconsContainer.bottomAnchor.Set(iconsContainer.bottomAnchor.target, 0f, 312);
            iconsContainer.topAnchor.Set(iconsContainer.bottomAnchor.target, 0f, 374);
        } else {
            iconsContainer.bottomAnchor.Set(iconsContainer.bottomAnchor.target, 0f, 171);
            iconsContainer.topAnchor.Set(iconsContainer.bottomAnchor.target, 0f, 233);
        }
    }

    /// <summary>
    /// Slots without a DrawnObjectIcon component are skipped.
    /// </summary>
    void SetEggIconScale( Component_NGUI_DrawnObjectIcon icon, bool isUpper ) {
        if( icon != null ) {
            icon.SetIconScale( (isUpper) ? 2.0f : 1.0f ); 
        } 
    }


    /// <summary>
    /// All three slots are cleared before refilling so items from a previously shown level do not
    /// linger. Levels then get reward eggs and home areas get their best dragons.
    /// </summary>
    void SetEggIconsOrBestDragons() {
        Obj_LabelRewards.SetActive(m_currentLevelData.IsALevel);
        Obj_LabelBestDragons.SetActive(m_currentLevelData.IsAHomeArea);
        ClearEggIcon( 0 );
        ClearEggIcon( 1 );
        ClearEggIcon( 2 );
        if(m_currentLevelData.IsALevel) {
            SetEggIcons();
        } else {
            SetBestDragons();
        }
    }

    /// <summary>
    /// Fills slots 1, 0 and 2 in that order and stops at the first empty dragon name. For example,
    /// if only the first two best dragons are set, slots 1 and 0 show and slot 2 stays cleared.
    /// With no stats or no first dragon, the "no eggs" label is shown instead.
    /// </summary>
    void SetBestDragons() {
        RewardsLockIconObj.SetActive(false);
        bool nonePlaced = (m_currentLevelData.HomeStats == null || m_currentLevelData.HomeStats.m_bestDragon1 == string.Empty);
        Label_NoIndigenousEggs.gameObject.SetActive(nonePlaced);
        if(nonePlaced) return;
        SetEggIcon(MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon1], 1);
        if(m_currentLevelData.HomeStats.m_bestDragon2 == string.Empty) return;
        SetEggIcon(MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon2], 0);
        if(m_currentLevelData.HomeStats.m_bestDragon3 == string.Empty) return;
        SetEggIcon(MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon3], 2);
    }

    /// <summary>
    /// When rewards are locked, the lock icon replaces the rewards container. Otherwise slot 1 gets
    /// the free egg and slot 0 the first chance reward. Slot 2 gets the rare egg only while
    /// retention chests are disabled, and the second chance reward otherwise.
    /// </summary>
    void SetEggIcons() {
        if(RewardsLocked()) {
            RewardsLockIconObj.SetActive(true);
            Obj_LabelRewards.SetActive(false);
            Label_NoIndigenousEggs.gameObject.SetActive(false);
        } else {
            // The "no eggs" label depends only on whether a free reward egg exists, even if chance
            // rewards fill other slots.
            Label_NoIndigenousEggs.gameObject.SetActive(m_currentLevelData.FreeRewardEgg == null);
            Obj_LabelRewards.SetActive(true);
            RewardsLockIconObj.SetActive(false);
            if(m_currentLevelData.FreeRewardEgg != null) {
                SetEggIcon(m_currentLevelData.FreeRewardEgg, 1);
            }
            if(m_currentLevelData.FreeReward_Chance1 != null) {
                SetEggIcon(m_currentLevelData.FreeReward_Chance1, 0);
            }
            if(m_currentLevelData.RareRewardEgg != null && !MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED) {
                SetEggIcon(m_currentLevelData.RareRewardEgg, 2);
            } else if(m_currentLevelData.FreeReward_Chance2 != null) {
                SetEggIcon(m_currentLevelData.FreeReward_Chance2, 2);
            }
        }
    }

    bool RewardsLocked() {
        return !LevelDataManager.UnlockedRewardsYet();
    }

    /// <summary>
    /// The slot and its rarity label are filled at once. The icon itself is drawn only in the
    /// prefab-load callback, which can finish after SetIconPositions has run, so the callback
    /// reapplies the same scale rule: double scale when no free reward egg is available.
    /// </summary>
    void SetEggIcon(MatchObjectDefinition itemDef, int itemIndex) {
        EggIconObjects[itemIndex].SetActive(true);
        EggRarityLabels[itemIndex].gameObject.SetActive( true );
        EggRarityLabels[itemIndex].text = itemDef.Rarity.Name;
        EggRarityLabels[itemIndex].color = itemDef.Rarity.TextColor;
        EggRarityLabels[itemIndex].effectColor = itemDef.Rarity.TextShadowColor;

        PrefabDB.GetPrefabAsync<GameObject>( itemDef.PrefabName, (go) => {
            DrawnObject.CreateIcon_ForNGUI( itemDef.PrefabName, EggDrawnObjectIcons[itemIndex], true ); // true for focused, it's for the info panel.
            SetEggIconScale( EggDrawnObjectIcons[itemIndex], !IsFreeRewardEggAvailable() ); // Only rescale to normal when there are only Indigenous eggs.
        });
    }

    /// <summary>
    /// Hides the slot and its rarity label. The drawn icon object inside the slot is not cleared.
    /// </summary>
    void ClearEggIcon(int eggIndex) {
        EggIconObjects[eggIndex].SetActive(false);
        EggRarityLabels[eggIndex].gameObject.SetActive( false );
    }
    #endregion

    #region Events (OnClick, Etc.)

    public void PlayLevelButtonClicked () 
    {
		// UA Metric
		gmTerminator.gm.gmst_sendMsgToAndroid ("u3dToJava_msg" , "116");

        // An empty ID produces an error message instead of trying to enter the level.
        if( m_currentLevelID == string.Empty ) {
            GuiManager.ErrorMessage( "Trying to enter level when LevelInfoPanel's current level ID is set to an empty string." );
        } else {
            // The transitioner and location are handed over together with the ID, so entering the
            // level and charging energy are handled outside this panel.
            WorldMapManager.TryEnterLevelAndChargeProperEnergyCost( m_currentLevelID, true, Transitioner, m_currentLocation ); // May start a tutorial; don't continue to play the offer. 
        }

    }

    /// <summary>
    /// For a home area, the popup fills {DRAGONPOWER} into the tally text once stats exist. For a
    /// level, it shows the best time wrapped in an NGUI colour tag once the level has been
    /// completed; otherwise it uses the "none" text.
    /// </summary>
    public void TimeDragonPowerClicked() {
        if(m_currentLevelData.IsAHomeArea) {
            string body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_None;
            if(m_currentLevelData.HomeStats != null) {
                string dragonPoints = Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_dragonPower);
                body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_TallyA + " " + I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_TallyB;
                body = body.Replace("{DRAGONPOWER}", dragonPoints);
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                I2.Loc.ScriptLocalization.Script.TotalDragonPower,
                body,
                I2.Loc.ScriptLocalization.Script.Button_Right,
                true,
                MatchObjectDefinition.Definitions["LevelInfo_DragonPowerIcon"],
                true
                ), PopupAdditionMode.STACK);
        } else {
            string body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_None;
            if(m_currentLevelData.EverCompleted) {
                body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_Tally + " [A804FF]" + Timer.GetDisplayString(m_currentLevelData.BestTime, false) + "[-]!";
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_Title,
                    body,
                    I2.Loc.ScriptLocalization.Script.Button_Okay,
                    true,
                    MatchObjectDefinition.Definitions["LevelInfo_Time"]
                    ), PopupAdditionMode.STACK);
        }
    }

    /// <summary>
    /// Same pattern as the time popup. The formatted running score for a home area, or the high
    /// score for a completed level, replaces {HIGHSCOREPOINTS}.
    /// </summary>
    public void PointsClicked() {
        if(m_currentLevelData.IsAHomeArea) {
            string body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_None;
            if(m_currentLevelData.HomeStats != null) {
                string homeScore = Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_runningScore);
                body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_Tally;
                body = body.Replace("{HIGHSCOREPOINTS}", homeScore);
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_Title,
                body,
                I2.Loc.ScriptLocalization.Script.Button_Okay,
                true,
                MatchObjectDefinition.Definitions["TriPhase_6_Root"]
                ), PopupAdditionMode.STACK);
        } else {
            string body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_Points_None;
            if(m_currentLevelData.EverCompleted) {
                string highScore = Globals.FormatWithCommas(m_currentLevelData.HighScore);
                body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_Points_Tally;
                body = body.Replace("{HIGHSCOREPOINTS}", highScore);
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_Points_Title,
                body,
                I2.Loc.ScriptLocalization.Script.Button_Okay,
                true,
                MatchObjectDefinition.Definitions["TriPhase_6_Root"]
                ), PopupAdditionMode.STACK);
        }
    }

    /// <summary>
    /// A home area reports its healed-land total. A level reports the wins still needed: exactly 1
    /// selects the singular text and any other count the plural, and then {WINSNEEDED} and
    /// {REWARDNAME} are filled from the count and the reward definition's name.
    /// </summary>
    public void RewardHealProgressClicked() {
        if(m_currentLevelData.IsAHomeArea) {
            string body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_None;
            if(m_currentLevelData.HomeStats != null) {
                string totalHealedLand = m_currentLevelData.HomeStats.m_healedLand.ToString();
                body = I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_Tally;
                body = body.Replace("{TOTALHEALEDLAND}", totalHealedLand);
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                I2.Loc.ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_Title,
                body,
                I2.Loc.ScriptLocalization.Script.Button_Okay,
                true,
                MatchObjectDefinition.Definitions["HomeInfo_HealLand"]
                ), PopupAdditionMode.STACK);
        } else {
            int winsNeeded = m_currentLevelData.GetWinsNeededForNextReward();
            string rewardPrefab = m_currentLevelData.GetProgressRewardPrefabName();
            bool singular = (winsNeeded == 1);
            string body;
            if(singular) {
                body = I2.Loc.ScriptLocalization.Script.Dialog_MultiWinReward_Body_Singular;
            } else {
                body = I2.Loc.ScriptLocalization.Script.Dialog_MultiWinReward_Body_Plural;
            }
            body = body.Replace("{WINSNEEDED}", winsNeeded.ToString());
            body = body.Replace("{REWARDNAME}", MatchObjectDefinition.Definitions[rewardPrefab].Name);
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                I2.Loc.ScriptLocalization.Script.Dialog_MultiWinReward_Progress,           // Win # Times!
                body,                                           // Win 11 more times to earn a Stone Egg!
                I2.Loc.ScriptLocalization.Script.Button_Sweet,
                true,
                MatchObjectDefinition.Definitions[rewardPrefab],
                true
                ), PopupAdditionMode.STACK);
        }
    }

    /// <summary>
    /// Each button reads the drawn object in its slot. A slot that has no drawn object ends in the
    /// error path of ShowItemInfoForClickedRewardOrDragon.
    /// </summary>
    public void Reward1Clicked() {
        ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[0].DrawnObj);
    }

    public void Reward2Clicked() {
        ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[1].DrawnObj);
    }

    public void Reward3Clicked() {
        ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[2].DrawnObj);
    }

    public void ShowItemInfoForClickedRewardOrDragon(DrawnObject drawnObj) {
        if( drawnObj == null ) {
            GuiManager.ErrorMessage( "Trying to show info for a null DrawnObject in the Reward Items / Best Dragons array." );
            return;
        }
        // Dialog is ugly when title is the only text and there's no stripe at the bottom colored to the reward rarity.
        bool hasStripe = (drawnObj.Definition.Rarity.Rareness > RarityID.Common);
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            drawnObj.Definition.Name,
            drawnObj.Definition.DescriptionShort_Base,
            I2.Loc.ScriptLocalization.Script.Button_Okay,
            true,
            drawnObj.Definition,
            hasStripe
            ), PopupAdditionMode.STACK);
    }
    #endregion
}
