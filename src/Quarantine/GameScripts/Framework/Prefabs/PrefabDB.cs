/*
 * Holds the prefab names the game asks for and loads each one either through the asset bundle
 * service returned by LorraVex.GetAssetBundleService() or from Unity's Resources folders. Every
 * loaded GameObject goes into the shared static NameToPrefabMap, and GetPrefab, GetPrefabsAsync
 * and PrefabExists all check that map first. GetPrefabAsync sends a single name through
 * GetPrefabsAsync. GetPrefabsAsync sorts the names into cached, bundled and Resources groups,
 * loads the Resources ones at once and the bundled ones in one asynchronous batch, then calls the
 * caller's callback a single time. GetPrefab does the same lookup synchronously for one
 * GameObject, and the remaining members are name strings that callers pass to these loaders.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;

#pragma warning disable 0067   // disable events not being used warning for this file

/// <summary>
/// Convenient place to define prefab name so you don't have to hard-code random prefab names all over the place. Typically
/// you load the prefab via PrefabDB.GetPrefabAsync() and then create an L0_DrawnObject out of it's SpriteRenderer, via:
/// 
/// EditorWindow_PrefabDBExplorer.DrawObject(null);      TO DESPAWN EXISTING OBJECT
/// 
/// PrefabDB.GetPrefabAsync(PrefabDB.kPrefabName_Tutorial_GoalStar, 
///     (GameObject go) => 
///     {
///         DrawnObject obj = DrawnObject.CreateIcon_ForInWorld(go);
///         EditorWindow_PrefabDBExplorer.DrawObject(obj);       TO SPAWN NEW OBJECT
///     });
/// </summary>
public static class PrefabDB
{
    /// <summary>
    /// Shared cache of loaded GameObject prefabs, keyed by the exact string passed in. GetPrefab
    /// writes to it, and so does GetPrefabsAsync when T is GameObject; all three lookup methods
    /// read it. An entry whose value compares equal to null counts as a miss in GetPrefab and
    /// GetPrefabsAsync, so the name is loaded again and the entry overwritten. Unity reports
    /// destroyed objects as null, so a destroyed prefab is handled the same way. The field is
    /// public and static, so any code can change its entries, and ClearAssetBundleCache does not
    /// empty it.
    /// </summary>
    public static UberDictionary<string, GameObject> NameToPrefabMap = new UberDictionary<string, GameObject>( "NameToPrefabMap", "PrefabDB.cs" );

    // FACE to face dialog offscreen screenshot for text addition
    public const string kPrefabName_TomeTipWindow = "TomeTipContainer";

    /// <summary>
    /// Each constant is only a lookup key: the loaders pass it unchanged to the cache, to
    /// IsAssetBundled and to Resources.Load, so it must match the asset's name character for
    /// character, including case.
    /// </summary>
    public const string kPrefabName_Tutorial_GoalStar = "Tutorial_GoalStar";
    public const string kPrefabName_GoToCampIcon = "Tutorial_GoToCamp";
    public const string kPrefabName_TapArrow = "TapArrow_Root";
    public const string kPrefabName_DoubleTapArrow = "DoubleTapArrow_Root";
    public const string kPrefabName_SpeechBubbleWithDragon = "Icon_SpeechWithDragon";

    public const string kPrefabName_ScreenshotSetCapture = "ScreenshotSetCapture";                  //  The full set of knobs for taking periodic screenshots of the app. 

    public const string kPrefabName_ImmuneLand = "NGUI_InWorld_ImmuneLand";                          // BASE level inworld text for: "Matching X nearby enemies unlocks this land"
    public const string kPrefabName_ImmuneLand_Popup = "NGUI_InWorld_ImmuneLand_Popup";              // The full on NGUI popup for ImmuneLand
    public const string kPrefabName_KeyObject_Popup = "NGUI_InWorld_KeyObject_Popup";                // The full on NGUI popup for when a one-shot keyObject is tapped
    public const string kPrefabName_KeyObject_DeadInfo_Popup = "NGUI_InWorld_KeyObject_DeadInfo_Popup";                // The full on NGUI popup for when a one-shot keyObject is tapped

    public const string kPrefabName_DailyQuest_Ship = "Kala_Ship";
    public const string kPrefabName_DailyQuest_ProgressOverlay = "NGUI_InWorld_DailyQuest_Progress";     // BASE level inworld text for: "Smash X nearby objects"
    public const string kPrefabName_DailyQuest_Rucksack = "QuestGiver_Rucksack";
    public const string kPrefabName_DailyQuest_Rucksack_Bonus = "QuestGiver_Rucksack_Bonus";
    public const string kPrefabName_DailyQuest_ItemTrail_FX = "ItemTrailFX";
    public const string kPrefabName_DailyQuest_ItemHit_FX = "ItemHitFX";

    public const string kPrefabName_LifeFlower2 = "Dreamflower_2";
    public const string kPrefabName_LifeFlower3 = "Dreamflower_3";

    public const string kPrefabName_KalaIdle = "Kala_Idle";

    public const string kPrefabName_DragonCrimson1 = "Dragon_Crimson_1_Root";
    
    /// <summary>
    /// C# does not allow const arrays, so these name sets are static fields; callers can reassign
    /// the field or overwrite single elements at runtime, and every later reader sees the change.
    /// </summary>
    public static string[] kPrefabNames_DeathToLife = new string[] { "Loot_DeathToLife_Flowers1_1x1",
                                                                     "Loot_DeathToLife_Trees1_1x1",
                                                                     "Loot_DeathToLife_Stones1_1x1",
                                                                     "Loot_DeathToLife_Misc1_1x1" };

    public const string kPrefabName_GreenHighlight_Iso = "Highlight_SelectedObject";
    /// <summary>
    /// The space inside this name is part of the key; lookups match it literally, so trimming or
    /// renaming the asset breaks every caller that uses this constant.
    /// </summary>
    public const string kPrefabName_HighlightCircle_Iso = "Highlight Circle"; 
    public const string kPrefabName_HighlightRed_Iso = "Highlight_Red1x1";

    public const string kPrefabName_AlarmBonus_0 = "Alarm_Bonus_0";              // as in "Alarm_Bonus_0_Root"
    public const string kPrefabName_AlarmBonus_1 = "Alarm_Bonus_1";              // as in "Alarm_Bonus_1_Root"
    public const string kPrefabName_AlarmBonus_2 = "Alarm_Bonus_2";              // as in "Alarm_Bonus_2_Root"

    public const string kPrefabName_HighlightBlue_1x1 = "Highlight_Blue1x1";
    public const string kPrefabName_HighlightBlue_1x2 = "Highlight_Blue1x2";
    public const string kPrefabName_HighlightBlue_2x1 = "Highlight_Blue2x1";
    public const string kPrefabName_HighlightBlue_2x2 = "Highlight_Blue2x2";
    public const string kPrefabName_HighlightBlue_3x2 = "Highlight_Blue3x2";
    public const string kPrefabName_HighlightBlue_3x3 = "Highlight_Blue3x3";
    public const string kPrefabName_HighlightBlueCircle_1x1 = "Highlight Circle_Blue1x1";

    public const string kPrefabName_HighlightBrown_1x1 = "Highlight_Brown1x1";
    public const string kPrefabName_HighlightBrown_1x2 = "Highlight_Brown1x2";
    public const string kPrefabName_HighlightBrown_2x1 = "Highlight_Brown2x1";
    public const string kPrefabName_HighlightBrown_2x2 = "Highlight_Brown2x2";
    public const string kPrefabName_HighlightBrown_3x2 = "Highlight_Brown3x2";
    public const string kPrefabName_HighlightBrown_3x3 = "Highlight_Brown3x3";
    public const string kPrefabName_HighlightBrownCircle_1x1 = "Highlight Circle_Brown1x1";

    public const string kPrefabName_HighlightYellow_1x1 = "Highlight_Yellow1x1";
    public const string kPrefabName_HighlightYellow_1x2 = "Highlight_Yellow1x2";
    public const string kPrefabName_HighlightYellow_2x1 = "Highlight_Yellow2x1";
    public const string kPrefabName_HighlightYellow_2x2 = "Highlight_Yellow2x2";
    public const string kPrefabName_HighlightYellow_3x2 = "Highlight_Yellow3x2";
    public const string kPrefabName_HighlightYellow_3x3 = "Highlight_Yellow3x3";
    public const string kPrefabName_HighlightYellowCircle_1x1 = "Highlight Circle_Yellow1x1";

    public const string kPrefabName_InWorld_Confirmation = "NGUI_InWorld_Confirmation";

    public const string kPrefabName_DropTargetInfo = "DropTarget_Root";

    public const string kPrefabName_CloudDungeon_Key = "Key_Cloud_Dungeon";
    public const string kPrefabName_CloudDungeon_LockAndClouds = "MysticCloud_LockAndCloudsImage";
    public const string kPrefabName_CloudDungeon_HowToUnlock = "MysticCloud_HowToUnlock";

    public const string kPrefabName_FogPurple = "Fog_Purple";
    public const string kPrefabName_FogGold = "Fog_Gold";
    public const string kPrefabName_Fog_CloudDungeon = "Fog_Cloud_Dungeon";

    public const string kPrefabName_BlueUseArrow = "BlueUseArrow_Root";
    public const string kPrefabName_GreenArrowDown = "GreenDownArrow_Root";

    /// <summary>
    /// Holds the same string as the first element of kPrefabNames_LootOrbs, so both resolve to one
    /// NameToPrefabMap entry and one loaded prefab.
    /// </summary>
    public const string kPrefabName_LootOrb1 = "Loot_Orb_1_Root";
    public const string kPrefabName_GroundGrid = "SkewedGrid";
    public const string kPrefabName_Root = "Root";


    /// <summary>
    /// The name ending in 0 sits at the end of this array, so an index does not match the digit in
    /// the name: index 0 gives "Fallen_Star_1" and index 5 gives "Fallen_Star_0".
    /// </summary>
    public static string[] kPrefabNames_FallenStars = new string[] { "Fallen_Star_1", "Fallen_Star_2", "Fallen_Star_3", "Fallen_Star_4", "Fallen_Star_5", "Fallen_Star_0"
                                                                     };

    public static string[] kPrefabNames_LootOrbs = new string[] { "Loot_Orb_1_Root", "Loot_Orb_2_Root", "Loot_Orb_3_Root", "Loot_Orb_4_Root", "Loot_Orb_5_Root", "Loot_Orb_6_Root",
                                                                     };

    public static string[] kPrefabNames_LifeParticles = new string[] { "Life_Particle_1_Root", "Life_Particle_2_Root", "Life_Particle_3_Root", "Life_Particle_4_Root", "Life_Particle_5_Root" };
    /// <summary>
    /// Declared static rather than const, so unlike most neighbouring names it can be reassigned at
    /// runtime, and any code that reads it afterwards uses the new value.
    /// </summary>
    public static string kPrefabName_DynamicLifeParticle = "Life_Particle_Dynamic_Root";

    /// <summary>
    /// The first element is the same string as kPrefabName_NGUI_PremiumDrawnIconGem and
    /// kPrefabName_Currency_Premium, so all three share a single cache entry.
    /// </summary>
    public static string[] kPrefabNames_Gems = new string[] { "Premium_1_Root", "Premium_2_Root", "Premium_3_Root" };

    public const string kPrefabName_LifeEssence = "Life_Essence_Root";

    public const string kPrefabName_CellSide_BrownRock = "CellSide_BrownRock";
    public const string kPrefabName_Modal_1Button = "ModalDialogGeneric1Button";
    public const string kPrefabName_Modal_1Button_Scrollable = "ModalDialogGenericScrollableText";
    
    public const string kPrefabName_Modal_1ButtonFocalObject = "ModalDialogGeneric1ButtonFocalObj";
    public const string kPrefabName_Modal_2Button = "ModalDialogGeneric2Button";
    public const string kPrefabName_Modal_ConfirmPurchase = "ModalDialogConfirmPurchase";
    public const string kPrefabName_LanguageSelectionItem = "LanguageSelectorItem";
    public const string kPrefabName_Modal_ConfirmStarterPackPurchase = "ModalDialogConfirmStarterPackPurchase";
    public const string kPrefabName_Lock = "Lock";


    public const string kPrefabName_CategoryMysteryEggs = "Category_MysteryEggs_Root";

    public const string kPrefabName_NGUI_BuildMenu_Scroll_Item = "NGUI_BuildMenu_Scroll_Item";



    public const string kPrefabName_NGUI_CRM_Offer_Menu_Item = "NGUI_CRM_Offer_Menu_Item";
    public const string kPrefabName_NGUI_CRMShopMenuScrollItem = "NGUI_CRM_Shop_Menu_Scroll_Item";
    public const string kPrefabName_NGUI_ShopMenu_Scroll_Item = "NGUI_ShopMenu_Scroll_Item";
    public const string kPrefabName_NGUI_TimedShopMenu_Scroll_Item = "NGUI_TimedShopMenu_Scroll_Item";
    public const string kPrefabName_NGUI_TimedShopMenu_Mystery_Item = "NGUI_TimedShopMenu_Mystery_Item";
    public const string kPrefabName_NGUI_CRMRedeemItemElement = "ModalCRMRedeem_Item";

    public const string kPrefabName_NGUI_BringHomeMenuItem = "NGUI_BringHomeMenu_Scroll_Item";

    public const string kPrefabName_NGUI_PremiumMenu = "NGUI_PremiumCurrency_Menu";
    public const string kPrefabName_NGUI_PremiumMenuScrollItem = "NGUI_PremiumMenu_Scroll_Item";
    public const string kPrefabName_NGUI_PremiumCauldron = "PremiumPack_Large";
    public const string kPrefabName_NGUI_PremiumDrawnIconGem = "Premium_1_Root";
    public const string kPrefabName_NGUI_PremiumLandDrawnIcon = "PremLand1_DialogImg_Root";

    public const string kPrefabName_NGUI_Bundle_StarterPackDrawnIcon = "Bundle_StarterPack_UI_Icon";

    public const string kPrefabName_NGUI_DiscoveryScrollItem = "NGUI_ItemDiscovered_Scroll_Item";

    public const string kPrefabName_NGUI_DragonBookScrollItem = "NGUI_DragonBook_ScrollItem";

    public const string kPrefabName_RewardChest_Free = "Reward_Chest_Free";
    public const string kPrefabName_RewardChest_Elite = "Reward_Chest_Elite";
    public const string kPrefabName_RewardChest_Exalted = "Reward_Chest_Exalted";

    public const string kPrefabName_NGUI_RewardScrollItem = "NGUI_RewardMenu_Scroll_Item";

    public const string kPrefabName_PurpleStar = "Purple_Star_1";

    public const string kPrefabName_WorldMap_StarSet = "MapLevel_StarSet";
    public const string kPrefabName_WorldMap_StarPair = "MapLevel_StarPair";
    public const string kPrefabName_WorldMap_StarPair_v2 = "MapLevel_StarPair_worldv2";

    public const string kPrefabName_HomeInfo_HealLand = "HomeInfo_HealLand";
    public const string kPrefabName_WorldMap_LevelInProgressText = "WorldMapText-InProgress";

    public const string kPrefabName_v2Node_NextNodeFX_Normal = "NextLevel_Normal_Indicator";
    public const string kPrefabName_v2Node_NextNodeFX_Challenge = "NextLevel_Callenge_Indicator";
    public const string kPrefabName_v2Node_NextNodeFX_Zomblin = "NextLevel_Zomblin_Indicator";


    public const string kPrefabName_Points = "TriPhase_6_Root";
    public const string kPrefabName_DragonPower = "LevelInfo_DragonPowerIcon";
    public const string kPrefabName_Time = "LevelInfo_Time";
    public const string kPrefabName_FogArea = "FloatingTextPro_Fog_Goal";
    public const string kPrefabName_FogArea_CloudDungeon = "FloatingTextPro_CloudDungeon_Fog_Goal";
    public const string kPrefabName_PremiumLand_FogArea = "FloatingTextPro_PremiumLand_Fog_Goal";
    public const string kPrefabName_ObjectLabel1 = "FloatingTextPro_ObjectLabel1";
    /// <summary>
    /// This value ends in an underscore; the loaders treat whatever string they receive as the
    /// complete name, so a caller has to build the full name before passing it.
    /// </summary>
    public const string kPrefabName_TextInfoNormal_Base = "FloatingTextPro_InfoNormal_"; 
    public const string kPrefabName_TextDragonPowerUp = "FloatingTextPro_DragonPower_Up";
    public const string kPrefabName_TextEngagementEventCurrency = "FloatingTextPro_EngagementEventCurrency";
    public const string kPrefabName_ProgressBar_InWorldHarvest = "NGUI_InWorld_ProgressMeter_Harvest";
    public const string kPrefabName_ProgressBar_InWorldBuild = "NGUI_InWorld_ProgressMeter_Build";
    public const string kPrefabName_ProgressBar_InWorld_HP_Normal = "NGUI_InWorld_ProgressMeter_HP_Normal";
    public const string kPrefabName_ProgressBar_InWorld_DeadeningTile = "NGUI_InWorld_ProgressMeter_DeadeningTile";
    public const string kPrefabName_ProgressBar_InWorld_HealLand = "NGUI_InWorld_ProgressMeter_HealLand";
    public const string kPrefabName_ProgressBar_InWorldSleep = "NGUI_InWorld_ProgressMeter_Sleep";
    public const string kPrefabName_ProgressBar_InWorldEmit = "NGUI_InWorld_ProgressMeter_Emit";
    public const string kPrefabName_ProgressBar_AlarmBonus = "NGUI_InWorld_ProgressMeter_AlarmBonus";
    public const string kPrefabName_ProgressBar_Fog = "NGUI_InWorld_ProgressMeter_Fog";


    public const string kPrefabName_DragonSleepControl = "NGUI_DragonSleepControl";
    public const string kPrefabName_Particles_HitByLifeParticle = "ParticleRoot_LifeParticleHit";
    public const string kPrefabName_Particles_TileRestored = "ParticleRoot_TileRestored";
    public const string kPrefabName_Particles_MatchLow = "ParticleRoot_MatchLow";
    public const string kPrefabName_Particles_GoalCompleteUI = "ParticleRoot_GoalCompleteUI";
    public const string kPrefabName_Particles_GoalProgressUI = "ParticleRoot_GoalProgressUI";
    public const string kPrefabName_Particles_HarvestActivity = "ParticleRoot_HarvestActivity";
    public const string kPrefabName_Particles_LevelCompleteHeadline = "ParticleRoot_LevelCompleteHeadline";
    public const string kPrefabName_ParticlesDeadLevel = "Particles_DeadLevel";
    public const string kPrefabName_ParticlesLevelNewlyCompleted = "ParticleRoot_MapLoc_Unlocked";
    public const string kPrefabName_ParticlesLevelNewlyCompleted_Mapv2 = "ParticleRoot_MapLoc_Unlocked_JustBurst";
    public const string kPrefabName_ParticlesUnSummon = "ParticleRoot_UnSummon";
    public const string kPrefabName_ParticlesObjectBeingSmashedLooping = "ParticleRoot_ObjectBeingSmashed_Root";
    public const string kPrefabName_ParticlesSmashedWood = "ParticleRoot_Smashed_Wood_Root";
    public const string kPrefabName_ParticlesSmashedRock = "ParticleRoot_Smashed_RockGray_Root";
    public const string kPrefabName_ParticlesTileDeadeningInProgress = "ParticleRoot_TileDeadeningInProgress";
    public const string kPrefabName_ParticlesTileDeadened = "ParticleRoot_TileDeadened";
    public const string kPrefabName_ParticlesLevelDying = "ParticleRoot_LevelIsDying";
    public const string kPrefabName_Particles_HitEnemyWithLifeParticle = "ParticleRoot_LifeParticleHitEnemy";
    public const string kPrefabName_Particles_FogCleared = "ParticleRoot_FogCleared";
    public const string kPrefabName_Particles_FogCleared_CloudDungeon = "ParticleRoot_FogCleared_CloudDungeon";
    public const string kPrefabName_Particles_PremiumFogCleared = "ParticleRoot_PremiumFogCleared";
    public const string kPrefabName_Particles_SpeedUp = "ParticleRoot_SpeedUp";
    public const string kPrefabName_Particles_SellOrTrash = "ParticleRoot_SellOrTrash";
    public const string kPrefabName_Particles_EarthImpact = "ParticleRoot_EarthImpact";
    public const string kPrefabName_Particles_Zzz = "ParticleRoot_Zzz";
    public const string kPrefabName_Particles_ChimneySmoke = "ParticleRoot_ChimneySmoke";
    public const string kPrefabName_Particles_OpenChest1 = "ParticleRoot_OpenChest1";
    public const string kPrefabName_Particles_UserDirectedMonster = "ParticleRoot_UserDirectedAction";
    public const string kPrefabName_Particles_ChestUnlock = "ParticleRoot_ChestUnlock";
    public const string kPrefabName_Particles_NeighborHealBurst = "ParticleRoot_NeighborHealPulse";
    public const string kPrefabName_Particles_WinObjectParticles = "ParticleRoot_WinObject";
    public const string kPrefabName_Particles_LevelLootOrb = "ParticleRoot_LevelLootOrb";
    public const string kPrefabName_Particles_UIStarSlam = "ParticleRoot_StarSlam";
    public const string kPrefabName_Particles_BuildActivity = "ParticleRoot_BuildActivity";
    public const string kPrefabName_Particles_SpawnLife = "ParticleRoot_SpawnLife";
    public const string kPrefabName_Particles_ShopBuyImpact = "ParticleRoot_ShopBuyImpact";
    public const string kPrefabName_Particles_GemExplosion = "ParticleRoot_GemPurchase";
    public const string kPrefabName_Particles_ChaliceExplosion = "ParticleRoot_ChalicePurchase";
    public const string kPrefabName_Particles_AdRewardImpact = "ParticleRoot_AdRewardImpact";
    public const string kPrefabName_Particles_KeyholeUnlock = "ParticleRoot_KeyholeUnlock_CloudDungeon";
    public const string kPrefabName_Particles_KeyholdPendingUnlock = "ParticleRoot_KeyholePendingMatch";
    public const string kPrefabName_Particles_LightPillars = "ParticleRoot_OpenChest2";
    

    public const string kPrefabName_Particles_TempleUpgrade = "TempleFX";
    
    /// <summary>
    /// Maps a currency to the name of its UI hit particle prefab. The collection initializer calls
    /// Add once for each pair, so the map has entries for exactly four CurrencyID values and none
    /// for any other currency. The values are plain names: nothing loads them until a caller hands
    /// one to a loader.
    /// </summary>
    public static UberDictionary<CurrencyID, string> s_currencyHitUIParticles = new UberDictionary<CurrencyID, string>( "s_currencyHitUIParticles", "PrefabDB" )
    {
        { CurrencyID.Emblems, "ParticleRoot_EmblemHitUI" },
        { CurrencyID.Stone, "ParticleRoot_StoneHitUI" },
        { CurrencyID.Premium,"ParticleRoot_PremiumHitUI" },
        { CurrencyID.Energy,"ParticleRoot_EnergyHitUI" },

    };

    /// <summary>
    /// readonly only fixes which list the field points to; code can still add, remove or clear its
    /// entries. No method in this class reads it.
    /// </summary>
    public static readonly List<string> CoreAssetBundleNames = new List<string>() { "shader_bundle", "game_data_bundle", "i2_shared_bundle" };

    public const string kPrefabName_Currency_Emblems = "Magic_Coin_1_Root";
    public const string kPrefabName_Currency_Stone = "Stone_1_Root";
    /// <summary>
    /// Same string as kPrefabName_NGUI_PremiumDrawnIconGem, so loading either name fills and reuses
    /// the same cache entry.
    /// </summary>
    public const string kPrefabName_Currency_Premium = "Premium_1_Root";
    public const string kPrefabName_Currency_Energy = "Energy_1";
    public const string kPrefabName_Currency_StoneOverflow = "Stone_Overflow";
    public const string kPrefabName_Currency_CoinsOverflow = "Magic_Coin_Overflow";
    public const string kPrefabName_Currency_Life = "Icon_Currency_Life";

    /// <summary>
    /// Spaces and hyphens in these names are part of the key and are matched as they stand.
    /// </summary>
    public const string kPrefabName_Win_QualityStamp_Good = "NGUI Container - Quality Stamp - Good";
    public const string kPrefabName_Win_QualityStamp_Great = "NGUI Container - Quality Stamp - Great";
    public const string kPrefabName_Win_QualityStamp_Epic = "NGUI Container - Quality Stamp - Epic";

    public const string kPrefabName_TNS = "NGUI_TNS";


    public const string kPrefabName_EnemyNexus0 = "Enemy_Spawn_Nexus_0_Root";
    public const string kPrefabName_Enemy_Zomblin_1_Root = "Zomblin_1_Root";
    public const string kPrefabName_Enemy_Zomblin_2_Root = "Zomblin_2_Root";
    public const string kPrefabName_Enemy_Zomblin_3_Root = "Zomblin_3_Root";
    public const string kPrefabName_Enemy_Zomblin_4_Root = "Zomblin_4_Root";


    public const string kPrefabName_ChallengeTrophy_NoWins = "ChallengeTrophy_0";
    public const string kPrefabName_ChallengeTrophy_1_Win  = "ChallengeTrophy_1";
    public const string kPrefabName_ChallengeTrophy_2_Wins = "ChallengeTrophy_2";
    public const string kPrefabName_ChallengeTrophy_ChallengeMastered = "ChallengeTrophy_Complete";

    public const string kPrefabName_Worldv2_ChallengeTrophy_NoWins = "World v2 Challenge Node - 0";
    public const string kPrefabName_Worldv2_ChallengeTrophy_1_Win  = "World v2 Challenge Node - 1";
    public const string kPrefabName_Worldv2_ChallengeTrophy_2_Wins = "World v2 Challenge Node - 2";
    public const string kPrefabName_Worldv2_ChallengeTrophy_ChallengeMastered = "World v2 Challenge Node - 3";

    public const string kPrefabName_BundleTimeDownMeter = "NGUI_InWorld_TimedownMeter";
    public const string kPrefabName_BundleTimeDownMeter_Dupe = "NGUI_InWorld_TimedownMeter_Dupe";

    public const string kPrefabName_ProgressionDupeCase            = "ProgressionDupe_Case";
    public const string kPrefabName_ProgressionDupeCase_1x1        = "ProgressionDupe_Case_1x1";
    public const string kPrefabName_ProgressionDupeCase_1x2        = "ProgressionDupe_Case_1x2";
    public const string kPrefabName_ProgressionDupeCase_2x2        = "ProgressionDupe_Case_2x2";
    public const string kPrefabName_ProgressionDupeCase_2x1        = "ProgressionDupe_Case_2x1";
    public const string kPrefabName_ProgressionDupeCase_3x2        = "ProgressionDupe_Case_3x2";
    public const string kPrefabName_ProgressionDupeCase_3x3        = "ProgressionDupe_Case_3x3";

    public const string kPrefabName_Leaderboard_PlayerItem         = "GGLeaderboard_PlayerItem";
    public const string kPrefabName_Leaderboard_RewardDiamondItem  = "GGLeaderboard_RewardDiamondItem";
    public const string kPrefabName_Leaderboard_RewardPlatinumItem = "GGLeaderboard_RewardPlatinumItem";
    public const string kPrefabName_Leaderboard_RewardGoldItem     = "GGLeaderboard_RewardGoldItem";
    public const string kPrefabName_Leaderboard_RewardSilverItem   = "GGLeaderboard_RewardSilverItem";
    public const string kPrefabName_Leaderboard_RewardBronzeItem   = "GGLeaderboard_RewardBronzeItem";

    public const string kPrefabName_EggBank = "EggBank";
    public const string kPrefabName_EggBankMystery = "EggBankMystery";
    public const string kPrefabName_DecisionEgg = "JeweledEggDecision";
    public const string kPrefabName_JeweledEgg_RevealFX = "JeweledEgg_RevealFX";
    public const string kPrefabName_DecisionEgg_RevealFX = "DecisionEgg_RevealFX";
    //folder: EggBankMystery
    public const string kPrefabName_EggBankMysteryActive_InBankFX = "EggBankMysteryActive_InBankFX";
    public const string kPrefabName_EggBankMysteryCampIdleFX = "EggBankMysteryCampIdleFX";
    //folder: EggBank
    public const string kPrefabName_JeweledEggHudHitFX = "JeweledEggHudHitFX";
    public const string kPrefabName_EggBankCampIdleFX = "EggBankCampIdleFX";
    public const string kPrefabName_EggBankHudBounceFX = "EggBankHudBounceFX";
    public const string kPrefabName_JeweledEggCampIdleFX = "JeweledEggCampIdleFX";

    public const string kPrefabName_GameObject_RedTarget = "RedTarget";

    /// <summary>
    /// Used after taking prefab creation changes to a single prefab to persist the changes to cache as well
    /// as have the Blob Depository repopulate with our new prefab state.
    /// </summary>
    public static void ClearAssetBundleCache()
    {
        // Only calls AssetBundleUtility.ClearCache; NameToPrefabMap is left as it is, so prefabs
        // already stored there are still returned by the lookup methods until their entries are
        // overwritten or their objects destroyed.
        AssetBundleUtility.ClearCache();
    }

    /// <summary>
    /// Load all the prefabs in the list of names provided, and return them in a dictionary of name to object references.
    /// </summary>
    /// <param name="assetNames"></param>
    /// <param name="callback"></param>
    public static void GetPrefabsAsync<T>( List<string> assetNames, Action<Dictionary<string, T>> callback ) where T : UnityEngine.Object
    {
        // Collects results from all three sources and is the dictionary handed to callback. The
        // bundle completion handler captures it, so bundled results land in the same instance that
        // the synchronous loop filled.
        var loadedPrefabs = new Dictionary<string, T>();
        var bundledAssetNames = new List<string>();
        // Only GameObject requests use NameToPrefabMap, because its values are GameObject. For any
        // other T, such as a Texture2D, every name goes to the bundle service or Resources on each
        // call, and the result is not cached here.
        var isTypeGameObject = typeof(T) == typeof(GameObject);

        // Each name takes exactly one of three paths. Example: for ["A","B","C"], where A is
        // cached, B is bundled and C lives under Resources, A and C go into loadedPrefabs during
        // this loop and B is queued in bundledAssetNames. The callback later receives all three
        // once the bundle load completes.
        foreach ( var prefabName in assetNames )
        {
            // First, check whether this prefab has already been loaded and cached
            GameObject cachedPrefab;
            // The cache is only consulted for GameObject requests, and the != null test uses
            // Unity's overloaded equality, so a destroyed prefab falls through and is loaded
            // again.
            if ( isTypeGameObject && NameToPrefabMap.TryGetValue(prefabName, out cachedPrefab) && cachedPrefab != null )
            {
                // T is GameObject on this path, so the cast returns the same object.
                loadedPrefabs[prefabName] = cachedPrefab as T;
                continue;
            }

            // Bundled names are only gathered here, so that they all go to the bundle service in
            // one request after the loop.
            if (LorraVex.GetAssetBundleService().IsAssetBundled(prefabName))
            {
                bundledAssetNames.Add(prefabName);
                continue;
            }
            
            // This asset is not, in fact, asset bundled. We can load it straight against the app bundle.
            T prefab = Resources.Load<T>(prefabName);
            // Resources.Load returns null when no asset of type T exists at that path. Such a name
            // is reported through GuiManager.ErrorMessage and left out of loadedPrefabs, so the
            // callback gets fewer entries than were requested rather than an exception.
            if ( prefab != null )
            {
                if ( isTypeGameObject )
                {
                    // Stores the result in the shared cache so later GetPrefab calls for this name
                    // skip loading.
                    NameToPrefabMap[prefabName] = prefab as GameObject;
                }

                // Assigning through the indexer means a name listed twice simply overwrites its
                // own entry instead of throwing.
                loadedPrefabs[prefabName] = prefab;
                
            }
            else
            {
                GuiManager.ErrorMessage("Could not find a prefab to load with the name [" + prefabName + "] in a 'Resources' folder.");
            }
        }

        // Finally...aggregate the Blob Depository-fetched prefabs into the final return
        if (bundledAssetNames.Count > 0)
        {
	        // The progress handler is empty. The completion handler merges whatever bundledPrefabs
	        // contains and does not read its error string, so a name the service does not return
	        // is just absent from the result. When the callback runs depends on when the service
	        // calls this handler.
	        LorraVex.GetAssetBundleService().GetAssetsAsync<T>(bundledAssetNames,
		        (AssetBundleProgressEventData progressEvent) =>
		        {
		        },
		        (Dictionary<string, T> bundledPrefabs, string error) =>
		        {
			        // Bundled results are written over any entry of the same key already in
			        // loadedPrefabs.
			        foreach (KeyValuePair<string, T> kvp in bundledPrefabs)
			        {
				        loadedPrefabs[kvp.Key] = kvp.Value;
                        if ( isTypeGameObject )
                        {
                            // Caches bundled GameObjects as well, so NameToPrefabMap covers both
                            // sources and later lookups skip the service.
                            NameToPrefabMap [kvp.Key] = kvp.Value as GameObject;
                        }
			        }
			        
			        // Runs only after the bundled batch has been merged, so the caller receives
			        // one dictionary holding results from all sources; a null callback is allowed
			        // and skipped.
			        callback?.Invoke(loadedPrefabs);
		        });
        }
        else
        {
	        // With nothing bundled, the callback runs synchronously before GetPrefabsAsync
	        // returns. This also covers an empty assetNames list, which yields an empty
	        // dictionary.
	        callback?.Invoke(loadedPrefabs);
        }
    }

    /// <summary>
    /// Load specified prefab async.  If not present in runtime cache, then use one of two methods: Depository AssetBundle
    /// or simple Resources load.
    /// 
    /// Note: the apps PrefabDB is a holdout in respect to using the Blob Depository for our assets. It means we have to
    /// look in two different places for assets.
    /// </summary>
    /// <param name="prefabName"></param>
    /// <param name="callback"></param>
    public static void GetPrefabAsync<T>( string prefabName, Action<T> callback ) where T : UnityEngine.Object
    {
		// Wraps the single name in a list so that all lookup, caching and error reporting go
		// through GetPrefabsAsync.
		List<string> prefabNames = new List<string>();
		prefabNames.Add(prefabName);
		GetPrefabsAsync<T>(prefabNames, prefabs =>
		{
			// Given that we were requesting only one prefab, we can just look that up and return it
			T result;
			// If the name was not loaded, TryGetValue sets result to default(T), which is null.
			// The callback is therefore still called, with null, and it can run before
			// GetPrefabAsync returns when the name is not bundled.
			prefabs.TryGetValue(prefabName, out result);
			callback?.Invoke(result);
		});
    }

    /// <summary>
    /// Get your prefab.  Keeps a name -> prefab map at runtime for faster subsequent lookups.
    /// 
    /// Note: this method is used exclusively when something makes a call to Resources.Load synchronously somewhere.
    /// It syncs up the two places to look for prefabs: Depository AssetBundle vs. simple Resources
    /// </summary>
    /// <param name="prefabName"></param>
    /// <returns></returns>
    public static GameObject GetPrefab( string prefabName )
    {
        GameObject go;

        // Cache hit: a stored, non-destroyed prefab is returned without touching the bundle
        // service or Resources.
        if (NameToPrefabMap.TryGetValue(prefabName, out go) && go != null)
        {
            return go;
        }

        // Bundle membership is checked first, so a name present in both places is always taken
        // from the bundle service, through its synchronous GetAsset call.
        if ( LorraVex.GetAssetBundleService().IsAssetBundled(prefabName) )
        {
            go = LorraVex.GetAssetBundleService().GetAsset<GameObject>(prefabName);
        }
        else
        {
            // Resources.Load is the fallback for names the bundle service does not list.
            go = Resources.Load<GameObject>(prefabName);
        }

        // Only non-null results are cached, so a failed name is looked up again and reported again
        // on every call.
        if ( go != null )
        {
            NameToPrefabMap[prefabName] = go;
        }
        else
        {
            // The message does not mention Resources, because either the bundle service or
            // Resources may have been the source that failed.
            GuiManager.ErrorMessage("Could not find a prefab to load with the name [" + prefabName + "]");
        }

        // Returns null when the prefab could not be found, so callers must check before using the
        // result.
        return go;
    }

    /// <summary>
    /// Reports whether a name can be resolved, checking the cache, then bundle membership, then
    /// Resources, and stopping at the first match.
    /// </summary>
    public static bool PrefabExists(string prefabName)
    {
        // ContainsKey returns true even when the stored value has since been destroyed, unlike the
        // null check that GetPrefab uses, so the two methods can disagree about such a name.
        if (NameToPrefabMap.ContainsKey(prefabName))
        {
            return true;
        }
        // A bundled name counts as existing without its asset being loaded or checked.
        if ( LorraVex.GetAssetBundleService().IsAssetBundled(prefabName))
        {
            return true;
        }
        // The object found here is not stored in NameToPrefabMap, so a following GetPrefab call
        // for the same name loads it through Resources.Load again.
        GameObject go = Resources.Load<GameObject>(prefabName);
        if ( go != null )
        {
            return true;
        }
        return false;
    }


    // Creates a game object that renders the prefab, as a sprite, via a sprite renderer, for UI
    public static SpriteRenderer GetSpriteRendererFromPrefab(string prefab)
    {
        // Builds an in-world icon from the prefab name, reads its SpriteRenderer, then calls
        // DestroyDrawnObject_Immediate on the DrawnObject before returning the renderer reference;
        // GetComponent returns null if the object has no SpriteRenderer.
        DrawnObject obj = DrawnObject.CreateIcon_ForInWorld(prefab);

        SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();

        obj.DestroyDrawnObject_Immediate();
        return spriteRenderer;
    }


    /// <summary>
    /// Writes a fixed text through Globals.LogUnityMessage; it takes no input and reads or changes
    /// no prefab state.
    /// </summary>
    public static void DOG()
    {
        Globals.LogUnityMessage("WOOF");
    }
}
