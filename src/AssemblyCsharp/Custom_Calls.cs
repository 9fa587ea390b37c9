/*
 * Holds static hooks that each take a DrawnObject and react to it through its components,
 * definition or global managers. The neighbor-healer pair checks that the object is still alive
 * and then forwards to its component. The currency-storage pair raises the currency cap by the
 * object's Strength and later lowers it by the same amount. The nexus and portal families pass a
 * fixed prefab name or monster type into one shared helper. The timed-chest hooks look up a named
 * timer and attach a countdown meter fed from it.
 */
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;

public static class CustomCalls
{
    public static void NeighborHealerActivate_Tapped( DrawnObject neighborHealer )
    {
        // An object that is already dying returns before any component lookup, so a late tap has
        // no effect.
        if ( neighborHealer.IsDying() )
        {
            // Don't do anything if it has already been cleared.
            return;
        }

        Component_NeighborHealer theComponent = neighborHealer.GetComponent<Component_NeighborHealer>();
        if ( theComponent == null )
        {
            GuiManager.ErrorMessage( "Neighbor Healer had a meta didn't have a Component_NeighborHealer. "
                + neighborHealer );
            return;
        }

        // This tap hook differs from NeighborHealerActivate below only in the component method it
        // calls.
        theComponent.Tapped();
    }

    public static void NeighborHealerActivate( DrawnObject neighborHealer )
    {
        if ( neighborHealer.IsDying() )
        {
            // Don't do anything if it has already been cleared.
            return;
        }

        Component_NeighborHealer theComponent = neighborHealer.GetComponent<Component_NeighborHealer>();
        if ( theComponent == null )
        {
            GuiManager.ErrorMessage( "Neighbor Healer had a meta didn't have a Component_NeighborHealer. "
                + neighborHealer );
            return;
        }

        // This runs the same two guards as the tap hook above, then reports a heal instead of a
        // tap.
        theComponent.NeighborWasHealed();
    }

    public static void Created_CurrencyStorage( DrawnObject storageCreated )
    {
        // A storage with zero Strength adds nothing to the cap, and an icon is never counted, so
        // both return before the cap is touched.
        if ( storageCreated.Strength == 0f
            || storageCreated.IsIcon )
        {
            return;
        }

        // A storage restored from a save is skipped here, unless it was dropped from instance
        // loot, in which case it falls through and raises the cap.
        if ( storageCreated.LoadedFromSave && !storageCreated.DroppedFromInstanceLoot )
        {
            return;
        }

        // The floating text shows only for a storage made by a match or just built, but the cap
        // update below runs in both cases.
        if ( storageCreated.CreatedByMatch            // created after a match
            || storageCreated.m_justBuilt )           // built by a player
        {
            FloatingText.CreateCurrencyFloatingText( storageCreated.Definition.Text2, storageCreated.Definition.CurrencyTypeStored, storageCreated.DrawnObjectPosition, storageCreated.Definition.ItemLevel );
        }

        // The cast truncates Strength, so a Strength of 2.7 raises the cap by 2; the destroy hook
        // subtracts the same truncated value.
        Currencies.UpdateCurrencyCap( storageCreated.Definition.CurrencyTypeStored, (int)storageCreated.Strength, false );
    }

    public static void Destroyed_CurrencyStorage( DrawnObject storageDestroyed, DeathReasonID deathReason )
    {
        if ( storageDestroyed.IsIcon )
        {
            return;
        }

        // The kill flag is false only for matched deaths. A storage of Strength 50 lost to a match
        // calls UpdateCurrencyCap(type, -50, false), while a sold one passes true.
        bool kill = true;
        if ( deathReason == DeathReasonID.MasterMatched || deathReason == DeathReasonID.SlaveMatched )
            kill = false;
        Currencies.UpdateCurrencyCap( storageDestroyed.Definition.CurrencyTypeStored, -(int)storageDestroyed.Strength, kill );

        // Only show float if the storage was destroyed in the context of clearing it from the field for cleanup or selling
        if ( deathReason == DeathReasonID.Sold || deathReason == DeathReasonID.SoldOrTrashed || deathReason == DeathReasonID.NoHPLeft )
        {
            // Emblems take the CoinStorage label and every other currency takes StoneStorage, so a
            // sold Strength 50 stone storage floats "- 50 " plus that label.
            string storeOrStorage = ( storageDestroyed.Definition.CurrencyTypeStored != CurrencyID.Emblems ) ? ScriptLocalization.Script.StoneStorage : ScriptLocalization.Script.CoinStorage;
            FloatingText.CreateCurrencyFloatingText( "- " + (int)storageDestroyed.Strength + " " + storeOrStorage, storageDestroyed.Definition.CurrencyTypeStored, storageDestroyed.DrawnObjectPosition, storageDestroyed.Definition.ItemLevel );
        }
    }

    public static void Destroyed_MonsterHome( DrawnObject homeDestroyed, DeathReasonID deathReason )
    {
        Component_MonsterHome monsterHome = homeDestroyed.GetComponent<Component_MonsterHome>();
        if ( monsterHome == null )
        {
            GuiManager.ErrorMessage( "Could not find Component_MonsterHome on what is supposed to be a Monster Home in the custom Destroyed_MonsterHome method. "
                + homeDestroyed );
            return;
        }

        // If the Component_MonsterHome is missing, only an error is shown and no monsters are
        // ejected.
        monsterHome.EjectAllMonstersWithoutRest();
    }

    public static void Created_EnemyNexus_Zomblin1( DrawnObject drawnObject )
    {
        // The four Zomblin hooks differ only in the prefab name handed to InitEnemyNexus.
        InitEnemyNexus( drawnObject, "Zomblin_1_Root" );
    }

    public static void Created_EnemyNexus_Zomblin2( DrawnObject drawnObject )
    {
        InitEnemyNexus( drawnObject, "Zomblin_2_Root" );
    }

    public static void Created_EnemyNexus_Zomblin3( DrawnObject drawnObject )
    {
        InitEnemyNexus( drawnObject, "Zomblin_3_Root" );
    }

    public static void Created_EnemyNexus_Zomblin4( DrawnObject drawnObject )
    {
        InitEnemyNexus( drawnObject, "Zomblin_4_Root" );
    }

    /// <summary>
    /// The nexus is set to the given Zomblin type without moving it. The HUD expression then
    /// changes only when an in-level UI handler exists, so this works outside levels too.
    /// </summary>
    private static void InitEnemyNexus( DrawnObject drawnObject, string zomblinPrefab )
    {
        EnemySpawnNexus nexus = drawnObject.GetComponent<EnemySpawnNexus>();
        if ( nexus == null )
        {
            GuiManager.ErrorMessage( "Enemy Spawn Nexus is null on an object that should have one: "
                + drawnObject + " -- a nexus for " + zomblinPrefab );
            return;
        }

        nexus.InitZomblinType_NoPositionChange( zomblinPrefab );

        if ( Singleton<InLevel_UIEventHandler>.Exists )
            Singleton<InLevel_UIEventHandler>.Instance.ezraHud.SetExpression( GGEzraHud.Expression.Worried, 1f );
    }

    public static void Created_DragonPortal_Random( DrawnObject portalCreated )
    {
        SummonDragonFromPortal( portalCreated, MonsterTypeID.RANDOM );
    }

    public static void Created_DragonPortal_Harvester( DrawnObject portalCreated )
    {
        SummonDragonFromPortal( portalCreated, MonsterTypeID.Harvester );
    }

    public static void Created_DragonPortal_Trophy( DrawnObject portalCreated )
    {
        SummonDragonFromPortal( portalCreated, MonsterTypeID.Trophy );
    }

    public static void Created_DragonPortal_Defender( DrawnObject portalCreated )
    {
        SummonDragonFromPortal( portalCreated, MonsterTypeID.Defender );
    }

    public static void Created_DragonPortal_Zoomer( DrawnObject portalCreated )
    {
        SummonDragonFromPortal( portalCreated, MonsterTypeID.Zoomer );
    }

    /// <summary>
    /// Finds a stored dragon of the requested type, places it on the portal and plays its appear
    /// effects. If none of that type exists, the call retries once with RANDOM and marks the retry
    /// as a backup.
    /// </summary>
    public static void SummonDragonFromPortal( DrawnObject portalCreated, MonsterTypeID monsterType, bool isBackupSummon = false, MonsterTypeID backupForType = MonsterTypeID.NONE )
    {
        // Only portals created by a match summon anything.
        if ( !portalCreated.CreatedByMatch )
        {
            // We don't want to spawn a dragon if somebody is just simulating a Dragon Portal creation
            return;
        }

        SaveData_DrawnObject dragonSaveData = OwnedMonsterManager.GetMonsterOfTypeFromHomeArea( monsterType, false );
        if ( dragonSaveData == null )
        {
            // For example, a Harvester portal with no harvesters recurses with RANDOM. If that
            // finds a dragon, it appears with no green text; if not, the RANDOM branch shows the
            // red text. The RANDOM branch never recurses, so there is at most one retry.
            if ( monsterType == MonsterTypeID.RANDOM )
            {
                // If there were no dragons to grab of any type, then there isn't anything to do here
                FloatingText.CreateInfoText( ScriptLocalization.Script.NoDragonsToSummon, InfoTextColorID.Red, portalCreated );
            }
            else
            {
                CustomCalls.SummonDragonFromPortal( portalCreated, MonsterTypeID.RANDOM, isBackupSummon: true, backupForType: monsterType );
            }
            return;
        }

        DrawnObject drawnDragon = DrawnObject.LoadFromSave_Entity( dragonSaveData, false );
        if ( drawnDragon == null )
        {
            // If the load yields no object, the call returns with no text at all.
            return;
        }

        // The dragon is moved onto the portal's root before its level IDs are set and its appear
        // animation and particles play.
        drawnDragon.SetRootPosition( portalCreated.Root.transform.position );

        drawnDragon.AsMonster.InitLevelIDs();

        // Update UI with transition
        ObjectAnim.PlayNewObjectAppear( drawnDragon );
        DrawnObject.CreateMatchParticlesFor( drawnDragon );
        
        // Backup summons skip the "summoned from camp" text.
        if ( isBackupSummon )
        {
            // Ignore. We do not want a float for this one.
        }
        else
        {
            FloatingText.CreateInfoText( ScriptLocalization.Script.SummonedFromCamp, InfoTextColorID.Green, drawnDragon );
        }
    }

    public static void Created_PlayFireworks_1( DrawnObject createdObject )
    {
        // Objects that were not made by a match get no fireworks.
        if ( !createdObject.CreatedByMatch )
            return; //   No fireworks if not created via a match
        
        Singleton<Globals>.Instance.PlayFireworksAt( 1, createdObject.Position2D );
    }

    public static void Created_GoldChest_SetCustomLootContents( DrawnObject i_drawnObjectCreated )
    {
        // Existing loot is cleared first, so the bundle's items replace the old contents instead
        // of adding to them.
        if ( i_drawnObjectCreated.CustomLootBundle.HasLoot )
        {
            i_drawnObjectCreated.CustomLootBundle.Clear();
        }

        BundleData bd = LorraVex.GetBundleService().GetBundle( "starter_pack_goldchest_bundle" );

        // Only ITEM entries are added. If the bundle is missing or empty, the chest is left with
        // no custom loot.
        if ( bd != null && bd.BundleItems != null && bd.BundleItems.Count > 0 )
        {
            for ( int i = 0; i < bd.BundleItems.Count; i++ )
            {
                if ( bd.BundleItems[i].Type == EnumBundleItemType.ITEM )
                {
                    i_drawnObjectCreated.CustomLootBundle.AddLoot( bd.BundleItems[i].BundleItemID );
                }
            }
        }
    }

    public static void Created_TimeBundleChest( DrawnObject obj )
    {
        // The timer id is the lowercased prefab name, and the original name is used as the chest
        // id for analytics.
        CreatedTimedBundle( obj.Definition.PrefabName.ToLower(), obj.Definition.PrefabName, obj );
    }

    public static void Created_GoldVault_SetCustomLootContents( DrawnObject i_drawnObjectCreated )
    {
        CreatedTimedBundle( "starter_pack_bundle", "starter_pack", i_drawnObjectCreated );
    }

    /// <summary>
    /// Reads the named timer and picks one of three outcomes. A running timer gets an expiry
    /// listener, a "visible" event and a live meter. A stopped timer on an unpurchased offer gets a
    /// zeroed meter. A stopped timer on a purchased offer gets no meter. A missing timer also gets
    /// a zeroed meter.
    /// </summary>
    private static void CreatedTimedBundle( string timerId, string chestId, DrawnObject drawnObject )
    {
        TimerData td = LorraVex.GetTimerService().GetTimer( timerId );

        // The "starter_pack" prefix chooses both the analytics offer type and which purchase check
        // is applied below.
        bool isStarterPack = timerId.StartsWith( "starter_pack" );

        string offerType = isStarterPack ? "starter_pack" : "timed_bundle";

        if ( td != null )
        {
            if ( td.Status == EnumTimerStatus.STARTED )
            {
                // The HasListener check stops repeated chest creation from stacking several expiry
                // listeners on one timer.
                if ( !LorraVex.GetTimerService().HasListener( timerId ) )
                {
                    // On expiry, the listener stores 3 under the timer id, sends an "expired"
                    // event and stops the timer. Other status changes are ignored.
                    LorraVex.GetTimerService().AddListener( timerId, ( string i_timerID, double i_duration, double i_remaining, EnumTimerStatus i_timerStatus ) =>
                    {
                        if ( i_timerStatus == EnumTimerStatus.EXPIRED )
                        {
                            LorraVex.GetDB().SetInt( i_timerID, 3, false );
                            GGAnalyticsHelper.SendTimedBundleEvent( offerType, "expired", chestId, td.RemainingTime );
                            LorraVex.GetTimerService().StopTimer( i_timerID );
                            Debug.Log( ">>>>>>>>>>>>> StopBundleTimer > " + i_timerID );
                        }
                    } );
                }

                GGAnalyticsHelper.SendTimedBundleEvent( offerType, "visible", chestId, td.RemainingTime );
                AttachProgressMeterTimer( drawnObject, td );
            }
            else if ( isStarterPack && !ShopSaveManager.DidPurchaseStarterPack || 
                        !isStarterPack && !ShopSaveManager.HasPurchasedTimedBundleChest( timerId ) )
            {
                // A timer that is not running on an offer not yet bought still shows a meter, with
                // zero duration and zero seconds left.
                AttachProgressMeterTimer( drawnObject, null );
            }
        }
        else
        {
            AttachProgressMeterTimer( drawnObject, null );
        }
    }

    private static void AttachProgressMeterTimer( DrawnObject obj, TimerData timerData )
    {
        // The callback sets the header, duration and seconds left on every update, reading 0 for
        // each value when timerData is null.
        obj.AttachProgressBar( "NGUI_InWorld_TimedownMeter", false ).CallOnUpdate( ( uiProgressBar, optionalUILabel ) =>
        {
            uiProgressBar.GetComponent<ProgressMeter_TimeDown>().m_label_header.text = ScriptLocalization.Script.BonusVault;
            uiProgressBar.GetComponent<ProgressMeter_TimeDown>().m_duration = ( timerData == null ) ? 0 : (float)timerData.Duration;
            uiProgressBar.GetComponent<ProgressMeter_TimeDown>().m_secondsLeft = ( timerData == null ) ? 0 : (float)timerData.RemainingTime;
        } );
    }

    // Create Dragon_Grass_1 logic
    public static void Created_DragonGrass_1_Root( DrawnObject dragon )
    {
        // The tip is considered only while in the level with ID Level_Grasslands_1.
        if ( Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel.Data.LevelID == "Level_Grasslands_1" )
        {
            // The tip shows if a list keyed by either the Dreamflower_2 or the Dreamflower_3
            // definition exists.
            if ( DrawnObject.DrawnObjectLists.ContainsKey( MatchObjectDefinition.Definitions["Dreamflower_2"] ) ||
                DrawnObject.DrawnObjectLists.ContainsKey( MatchObjectDefinition.Definitions["Dreamflower_3"] ) )
                TomeTip.ShowDialog( GameTipTypeID.Tip_DoubleTap.ToString()  );
        }
    }

    // GGWorldMap_Case
    public static void Created_ProgressionDupe_Case( DrawnObject drawnObject )
    {
        // Case handling is delegated entirely to the GGProgressionDupeController singleton, with a
        // separate entry for purchased cases below.
        Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCaseCreation( drawnObject );
    }

    public static void Created_ProgressionDupe_Case_Purchased( DrawnObject drawnObject )
    {
        Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCasePurchasedCreation( drawnObject );
    }

    // Home
    public static void Created_Home( DrawnObject home )
    {
    }
}
