using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class DrawnObject : MonoBehaviour, System.IComparable
{
    void TryTrackNewDragonPower()
    {
        if ( m_dragonPowerTalliedThisLoad )
            return;

        if ( ShouldCountDragonPower() )
        {
            AddDragonPower( Definition.DragonPower );
            GoalManager.DragonPowerChanged();

            if ( !LoadedFromSave && Game.InAHomeArea )
            {
                Track.DragonPowerIncreased( Game.Instance.CurrentLevel.ID, this, TotalDragonPower );
                ThrowDragonPowerFloatingText();
            }
        }

        m_dragonPowerTalliedThisLoad = true;
    }
    bool ShouldCountDragonPower()
    {
        return State != MatchStateID.Icon &&
               State != MatchStateID.DrawOnly &&
               Definition.HasDragonPower;
    }
    public static int GetCampDragonPower()
    {
        if ( Game.InAHomeArea &&
             Game.GameState != GameStateID.LoadingLevel &&
             TotalDragonPower > 0 )
            return TotalDragonPower;

        return TryGetCampDragonPower_FromSavedHomeStats();
    }
    public static int TryGetCampDragonPower_FromSavedHomeStats()
    {
        if ( !LevelDataManager.LevelData.ContainsKey( "Level_Home" ) )
        {
            GuiManager.ErrorMessage( "Could not find level with ID: Level_Home" );
            return 0;
        }

        LevelData hData = LevelDataManager.LevelData[ "Level_Home" ];
        if ( hData.HomeStats == null )
            return 0;

        return hData.HomeStats.m_dragonPower;
    }
    void ThrowDragonPowerFloatingText()
    {
        if ( DragonPowerHeadlineStyle == DragonPowerHeadline.Instant )
        {
            StartCoroutine( ShowDragonPowerIncreased() );
        }
    }
    void AddDragonPower( int amount )
    {
        int lastTotal = TotalDragonPower;

        TotalDragonPower += amount;

        BrataRen.MergeDragons.GGEventManager.OnDragonPowerChanged( lastTotal, TotalDragonPower );
        BrataRen.MergeDragons.AdjustEvents.OnDragonPowerIncrease( TotalDragonPower );
    }
    void ReduceDragonPower()
    {
        if ( ShouldCountDragonPower() )
        {
            AddDragonPower( -Definition.DragonPower );
            GoalManager.DragonPowerChanged();
        }
    }
    public static void CheatDragonPowerTo( int power )
    {
        int lastTotal = TotalDragonPower;

        TotalDragonPower = power;

        BrataRen.MergeDragons.GGEventManager.OnDragonPowerChanged( lastTotal, TotalDragonPower );
        GoalManager.DragonPowerChanged();
    }
    void TryAddWinObjectParticles()
    {
        if ( Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName != Definition.PrefabName )
            return;
        if ( HasCategory( CategoryID.AlreadyHasWinParticles ) )
            return;

        GameObject fx = Globals.CreateFromPrefabAt( "ParticleRoot_WinObject", DrawnObjectPosition );
        fx.transform.parent = Root.transform;
        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_MakeWinMatch, 1f );
    }
    public bool IsLockedStarterBundleObject()
    {
        if ( !HasCategory( CategoryID.StarterBundle_1 ) )
            return false;
        if ( ShopSaveManager.DidPurchaseStarterPack )
            return false;

        return true;
    }
    public bool IsLockedTimedBundleChest()
    {
        if( Definition.PrefabName.StartsWith( "TimedBundleChest_" ) )
        {
            if( ShopSaveManager.HasPurchasedTimedBundleChest( Definition.PrefabName.ToLower() ) == false )
                return true;

            return false;
        }
        else
            return false;
    }
    void TryAddLock(  )
    {

        if ( IsLockedTimedBundleChest() )
        {
            //It is already a lock
        }
        else if ( !IsLockedStarterBundleObject() &&
                   ( Definition.TapBehavior == null ||
                     !Definition.TapBehavior.HasOnTapGemCost ||
                     m_onTapCostPaid ||
                    !CurrentLevel.Data.IsAHomeArea ) )
        {
            return;
        }

        if ( m_lock != null )
            return;
        
        m_lock = Globals.CreateFromPrefabAt( "Lock", DrawnCenter );
        if ( m_lock == null )
        {
            GuiManager.ErrorMessage( "Tried to create lock on object: " + this + " but it failed." );
            return;
        }
        if ( MatchState == MatchStateID.BeingCarried )
        {
            float scale = transform.localScale.x / m_restingScale.x;
            m_lock.transform.localScale = new Vector3( m_lock.transform.localScale.x * scale, m_lock.transform.localScale.y * scale, m_lock.transform.localScale.z );

        }
        m_lock.transform.parent = transform;
        m_lock.transform.localPosition = new Vector3( 0.0f, m_lock.transform.localPosition.y, -2.0f );
    }
    public void TryRemoveLock( bool playUnlockVFXandAudio = false )
    {
        if ( m_lock == null )
        {
            return;
        }

        if ( playUnlockVFXandAudio )
        {
            Singleton<AudioManager>.Instance.PlayAt( Singleton<AudioManager>.Instance.SFX_Unlock, DrawnObjectPosition, 1f );

            GameObject unlockFx = Globals.CreateFromPrefabAt( "ParticleRoot_ChestUnlock", m_lock.transform.position );
        }

        m_lock.transform.parent = null;

        Destroy( m_lock );
        m_lock = null;
    }
    public void ForceAddTapArrow()
    {
        TryAddTapArrow( true );
    }

    void TryAddTapArrow( bool showEvenIfItemTypeHadArrowBefore = false )
    {
        if ( Game.InAnEventArea_Type2_ScorePuzzle )
        {
            return;
        }
        if ( Definition.TapBehavior == null || !HasTapsAvailable )
            return;
        if ( Dead )
            return;
        if ( State == MatchStateID.BeingCarried )
            return;
        if ( m_tapArrow )
            return;

        if ( !showEvenIfItemTypeHadArrowBefore )
        {
            if ( !Definition.ShowTapArrowBeforeFirstTap ||
                  Definition.EverTapped )
                return;
        }

        m_tapArrow = Globals.CreateFromPrefabAt( "TapArrow_Root", DrawnCenter );
        if ( m_tapArrow == null )
        {
            GuiManager.ErrorMessage( "Tried to create tap arrow on object: " + this + " but it failed." );
            return;
        }

        Bounds bounds = Globals.GetTotalBounds( Root );
        m_tapArrow.transform.localPosition = new Vector3( 0f, bounds.max.y, 0f );

        m_tapArrow.transform.parent = Root.transform;
        m_tapArrow.transform.localPosition = new Vector3( 0.0f, m_tapArrow.transform.localPosition.y, -2.0f );
    }
    public void TryRemoveTapArrow()
    {
        if ( m_tapArrow )
        {
            m_tapArrow.transform.parent = null;
            Destroy( m_tapArrow );
            m_tapArrow = null;
        }
    }
    public bool TryAddDoubleTapArrow()
    {
        if ( Dead )
            return false;
        if ( State == MatchStateID.BeingCarried )
            return false;
        
        m_tapArrow = Globals.CreateFromPrefabAt( "DoubleTapArrow_Root", DrawnCenter );
        if ( m_tapArrow == null )
        {
            GuiManager.ErrorMessage( "Tried to create tap arrow on object: " + this + " but it failed." );
            return false;
        }

        if ( MatchState == MatchStateID.BeingCarried )
        {
            float scale = transform.localScale.x / m_restingScale.x;
            m_tapArrow.transform.localScale = new Vector3( m_tapArrow.transform.localScale.x * scale, m_tapArrow.transform.localScale.y * scale, m_tapArrow.transform.localScale.z );

        }

        Bounds bounds = Globals.GetTotalBounds( Root );
        m_tapArrow.transform.localPosition = new Vector3( 0f, bounds.max.y, 0f );

        m_tapArrow.transform.parent = Root.transform;
        m_tapArrow.transform.localPosition = new Vector3( 0.0f, m_tapArrow.transform.localPosition.y, -2.0f );

        return true;
    }
    void TryGiveCreationPoints()
    {
        if ( !CreatedByMatch )
            return;
        if ( Definition.CreationScore <= 0 )
            return;

        int amount = Definition.CreationScore;

        // LOGIC:
        //base creation score plus 80% of it for depth 2, then 80% of it (NOT the already increased score amount) for depth 3, etc
        float depthAmount = ( ChainReactionDepth - 1 );
        amount += (int)( Definition.CreationScore * ( depthAmount * 0.8f ) );
        
        FloatingText.CreateObjectMatchedPointsText( amount,
                                                    Singleton<FloatingTextManager>.Instance.PointsAmountPrefabs[ 0 ],
                                                    this );
        Game.Instance.CurrentLevel.UpdatePointsCount( amount );

        //5% base + 25% more per level in a combo
        float dropChance = 0.05f + ( 0.25f * ChainReactionDepth );
        if( Globals.Chance( dropChance ) )
        {
            DropBonusPoints();
        }
    }
    void TryCreateChainBonusEssence()
    {
        if ( Game.InAnEventArea_Type2_ScorePuzzle )
        {
            return;
        }
        if ( Singleton<Board>.Instance.DeadCells.Count == 0 )
        {
            return;
        }
        if ( !CreatedByMatch || ChainReactionDepth <= 1 || !WasTheMasterMatchOutput )
            return;

        string essencePrefab = null;
        int number = 0;
        if ( ChainReactionDepth == 2 ||
             ChainReactionDepth == 3 )
        {
            essencePrefab = PrefabDB.kPrefabNames_LifeParticles[ 0 ];
        }
        else
        {
            essencePrefab = PrefabDB.kPrefabNames_LifeParticles[1];
        }

        if ( ChainReactionDepth == 2 )
            number = Globals.RandomInt( 2, 5 );
        if ( ChainReactionDepth == 3 )
            number = Globals.RandomInt( 6, 9 );
        if ( ChainReactionDepth == 4 )
            number = 1;
        if ( ChainReactionDepth > 4 )
            number = Globals.RandomInt( 2, 3 );

        DrawnObject orbObj = null;
        LootOrb loot = null;
        for ( int i = 0; i < number; i++ )
        {
            if ( loot == null )
            {
                orbObj = LootOrb.Create( essencePrefab );
                orbObj.SetRootPosition( Root.transform.position );
                orbObj.SetLabel( I2.Loc.ScriptLocalization.Script.ComboBonus );

                loot = orbObj.GetComponent<LootOrb>();
                if ( loot == null )
                {
                    GuiManager.ErrorMessage( "Null Loot Orb Component in TryCreateChainBonusEssence()" );
                    return;
                }
            }
            else
            {
                loot.AddTreasure( essencePrefab );
            }

        }

        Globals.SwoopDropToFreeMetaCell( orbObj );
    }
    void TryShowCreationDialog()
    {
        if ( Definition.OnCreatedDialogID != string.Empty )
            StartCoroutine( ShowDragonTomeOnNewObjectCreated() );
    }
    void DropBonusPoints()
    {
        if ( LevelDataManager.TotalStarsEarned < Globals.DropBonusPoints_MinStars )
            return;

        if ( Game.InAnEventArea )
            return;

        if ( Definition.ChainBonusLootTable == null )
            return;
        if ( CurrentLevel.Data.IsAHomeArea && !Globals.DropBonusPoints_InHomeLevels )
        {
            return;
        }
        if ( !CurrentLevel.Data.IsAHomeArea && !Globals.DropBonusPoints_InAwayLevels )
        {
            return;
        }

        string id = Definition.ChainBonusLootTable.DropPrefab();

        CreateAtPointAndSwoopToFreeCell( id, DrawnObjectPosition );
    }
    void TryChainReactionMatch()
    {
        if ( m_checkedForChainReactions )
            return;

        m_checkedForChainReactions = true;

        if ( MatchChainOriginatorGuid == 0 )
            return;

        if ( !Definition.Matchable )
        {
            ChainMatchInfo.PingFromNonMatchableMatchOutput( this );
            ChainReactionDepth = 0;
            return;
        }
        else if ( MatchState != MatchStateID.Idle )
        {
            ChainMatchInfo.ObjectFailedToChain( this );
            ChainReactionDepth = 0;
            return;
        }
        else if ( !MasterCreatedByMatch && !IsLeftoverFromMatch )
        {
            ChainMatchInfo.ObjectFailedToChain( this );
            ChainReactionDepth = 0;
            return;
        }

        //else we have a live one
        bool foundMerge = TryFindAndTriggerAnyMerges();
        if ( !foundMerge )
        {
            ChainMatchInfo.ObjectFailedToChain( this );
            ChainReactionDepth = 0;
        }
    }
    private void InitLocalDataFromDefinition_Universal()
    {
        if ( Definition.SpawnsObjects )
        {
            m_spawnComponent = gameObject.AddComponent<Component_Spawner>();
            m_spawnComponent.Init( this );
        }

        if ( LoadedFromSave && isOriginalObjectInitialized )
            return; //other values have now been initialized through the save system.

        //LIMITED CHARGES
        if ( m_spawnComponent != null && !m_spawnComponent.m_spawnDef.HasInfiniteSpawns )
        {
            m_spawnChargesLeft = m_spawnComponent.m_spawnDef.SpawnCycleCharges;
        }
        //TAPS
        m_tapsLeft = Definition.NumTaps.Random();
        m_startingTaps = m_tapsLeft;

        if ( Definition.TapBehavior != null &&
             Definition.TapBehavior.RechargesTaps )
        {
            m_tapRechargeTimer = new Timer( Definition.TapBehavior.RechargeTapEveryNSeconds );
        }

        if ( Definition.HarvestIsExhaustible )
        {
            m_harvestChargesLeft = Definition.HarvestCharges;
            m_startingHarvestCharges = m_harvestChargesLeft;
        }
        //END OF LIFE
        if ( Definition.DiesAfterTimeout )
        {
            m_deathTimer = new Timer( Definition.LifetimeRange );
        }

        HP = Definition.StartingHP;
    }
    void InitLocalDataFromDefinition_InLevelOnly()
    {
        if ( HasCategory( CategoryID.MonsterHouse ) )
        {
            m_homeComponent = GetComponent<Component_MonsterHome>();
        }

        if ( Definition.Shoots )
        {
            Component_ProjectileLauncher[] launchers = GetComponentsInChildren<Component_ProjectileLauncher>( true );
            if ( launchers == null || launchers.Length == 0 )
            {
                GuiManager.ErrorMessage( "Prefab for " + Root.name + " has projectile data, but has no Component_ProjectileLauncher on it. That should be attached to a separate game object at the location of projectile origin under the DrawnObject." );
            }
            else
            {
                m_projectileLauncher = launchers[ 0 ];
                m_projectileLauncher.Init( this );
            }

        }

        if ( Definition.TapBehavior != null &&
             Definition.TapBehavior.Has_AutoTap )
        {
            m_autoTapTimer = new Timer( Definition.TapBehavior.AutoTap_Seconds );
        }

        if ( m_tapVisualizer != null )
        {
            m_tapVisualizer.TapAmountChanged();
        }        
    }

    void AddToCategoryLists()
    {
        if ( !LoadedFromSave )
        {
            AddToGuidMap();
        }


        if ( Definition.HarvestLoot != null )
        {
            Harvestables.Add( this );

            if ( DEBUG.PrintHarvestableCount )
                Globals.LogUnityMessage( "+Harvestable ["+ m_guid +"] (" + name + "). >> Total: " + Harvestables.Count );
        }

        if ( Definition.Stealable )
        {
            Stealables.Add( this );
        }

        if ( Definition.EnemyBreakable )
        {
            EnemyBreakables.Add( this );
        }

        if ( Definition.DragonBreakable &&
             !Dead )
        {
            LivingDragonBreakables.Add( this );
        }

        if ( Constructible != null )
        {
            Buildables.Add( this );
        }

        if ( !Definition.RequiresCellPlacement )
        {
            OffGridObjects.Add( this );
        }


        if ( !DrawnObjectLists.ContainsKey( Definition ) )
        {
            DrawnObjectLists.Add( Definition, new List<DrawnObject>() );
        }

        if ( Definition.Categories != null )
        {
            foreach ( CategoryID id in Definition.Categories )
            {
                if ( !CategoryObjects.ContainsKey( id ) )
                {
                    CategoryObjects.Add( id, new List<DrawnObject>() );
                }

                CategoryObjects[ id ].Add( this );
            }
        }


        List<DrawnObject> objectsWithThisDefinition = DrawnObjectLists[ Definition ];
        objectsWithThisDefinition.Add( this );
    }
    public int GetObjectCountOfType( MatchObjectDefinition definition )
    {
        if ( !DrawnObjectLists.ContainsKey( definition ) )
        {
            return 0;
        }
        if ( DrawnObjectLists[ definition ] == null )
        {
            return 0;
        }

        return DrawnObjectLists[ definition ].Count;
    }
    public static void SceneChangeCleanup()
    {
        foreach ( List<DrawnObject> list in DrawnObject.DrawnObjectLists.Values ) // the dropped scene's objects give their tally back
            foreach ( DrawnObject obj in list )
                if ( obj.m_dragonPowerTalliedThisLoad && obj.ShouldCountDragonPower() )
                    TotalDragonPower -= obj.Definition.DragonPower;
        DrawnObject.Harvestables.Clear();
        DrawnObject.OffGridObjects.Clear();
        DrawnObject.Buildables.Clear();
        DrawnObject.EnemyBreakables.Clear();
        DrawnObject.LivingDragonBreakables.Clear();
        DrawnObject.Stealables.Clear();
        DrawnObject.CategoryObjects.Clear();
        DrawnObject.DrawnObjectLists.Clear();
        DrawnObject.GuidMap.Clear();

        DrawnObject.s_dropTargetHighlight = null;
        DrawnObject.s_dropTargetMostRecentTarget = null;
    }

    void RemoveFromCategoryLists()
    {
        if ( Definition == null )
        {
            return;
        }

        if ( GuidMap.ContainsKey( GUID ) )
            GuidMap.Remove( GUID );
        else
        {
            if ( !m_destroyedImmediately )
            {
                GuiManager.ErrorMessage( string.Format( "Object wasn't found in the GUID Map in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
            }
        }


        if ( Definition.HarvestLoot != null )
        {
            if ( Harvestables.Contains( this ) )
            {
                Harvestables.Remove( this );

                if ( DEBUG.PrintHarvestableCount )
                    Globals.LogUnityMessage( "---Harvestable [" + m_guid + "] (" + name + "). >> Total: " + Harvestables.Count );
            }
            else
            {
                if ( !m_destroyedImmediately )
                {
                    GuiManager.ErrorMessage( string.Format( "Object wasn't found in a harvestable list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
                }
            }
        }

        if ( Constructible != null )
        {
            if ( Buildables.Contains( this ) )
            {
                Buildables.Remove( this );
            }
            else
            {
                if ( !m_destroyedImmediately )
                {
                    GuiManager.ErrorMessage( string.Format( "Object wasn't found in a buildables list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
                }
            }
        }

        if ( Definition.EnemyBreakable )
        {
            if ( EnemyBreakables.Contains( this ) )
            {
                EnemyBreakables.Remove( this );
            }
            else
            {
                if ( !m_destroyedImmediately )
                {
                    GuiManager.ErrorMessage( string.Format( "Object wasn't found in a breakables list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
                }
            }
        }

        if ( Definition.DragonBreakable )
        {
            if ( LivingDragonBreakables.Contains( this ) )
            {
                LivingDragonBreakables.Remove( this );
            }
            else if ( !Dead &&
                      !m_destroyedImmediately )
            {

                GuiManager.ErrorMessage( string.Format( "Object wasn't found in a breakables list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
            }
        }

        if ( Definition.Stealable )
        {
            if ( Stealables.Contains( this ) )
            {
                Stealables.Remove( this );
            }
            else
            {
                if ( !m_destroyedImmediately )
                {

                    GuiManager.ErrorMessage( string.Format( "Object wasn't found in a stealables list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
                }
            }
        }

        if ( !Definition.RequiresCellPlacement )
        {
            OffGridObjects.Remove( this );
        }
        else if ( !Definition.RequiresCellPlacement && !m_destroyedImmediately )
        {
            GuiManager.ErrorMessage( string.Format( "Object wasn't found in a off grid objects list in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
        }


        if ( Definition.Categories != null )
        {
            foreach ( CategoryID id in Definition.Categories )
            {
                if ( !CategoryObjects.ContainsKey( id ) )
                {
                    continue;
                }
                if ( !CategoryObjects[ id ].Contains( this ) )
                {
                    if ( !m_destroyedImmediately )
                    {
                        GuiManager.ErrorMessage( string.Format( "{0} is trying to remove itself from list for CategoryID {1}, but it's not there. IsInitialized? {2} -- {3}/{4}", this, id, m_initialized, initializationFrame, instantiationFrame ) );
                    }
                    continue;
                }

                CategoryObjects[ id ].Remove( this );
            }
        }

        if ( DrawnObjectLists.ContainsKey( Definition ) )
        {
            List<DrawnObject> objectsWithThisDefinition = DrawnObjectLists[ Definition ];
            objectsWithThisDefinition.Remove( this );
        }
        else
        {
            if ( !m_destroyedImmediately )
            {

                GuiManager.ErrorMessage( string.Format( "Object wasn't found in a category list, or the category list wasn't found, in RemoveFromCategoryLists().\nThis is okay for objects with m_destroyedImmediately set, but it wasn't set for this object: {0}. IsInitialized? {1} -- {2}/{3}", name, m_initialized, initializationFrame, instantiationFrame ) );
            }
        }
    }

    public void TryAddDeathComponents()
    {
        if ( Definition.ImmuneToDeathComponent )
        {
            return;
        }

        if ( Dead )
            return;

        if ( RequiresCellPlacement )
        {
            if ( m_metaCell == null )
                return;

            int deadLevel = m_metaCell.GetAverageDeathLevel();
            if ( deadLevel == 0 || gameObject.GetComponent<Component_FilledWithDeath>() != null )
                return;

            DeathComponent = gameObject.AddComponent<Component_FilledWithDeath>();
            DeathComponent.InitDeadLevel( deadLevel, Root, false );

            if ( OnDeathComponentAdded != null )
                OnDeathComponentAdded( this, DeathComponent );
        }
        else
        {
            Cell cell = Singleton<Board>.Instance.GetCell( X, Y );
            if ( cell == null ||
                 cell.DeathComponent == null ||
                 gameObject.GetComponent<Component_FilledWithDeath>() != null )
                return;

            DeathComponent = gameObject.AddComponent<Component_FilledWithDeath>();
            DeathComponent.InitDeadLevel( cell.DeathComponent.DeadLevel.Level, Root, false );

            if ( OnDeathComponentAdded != null )
                OnDeathComponentAdded( this, DeathComponent );
        }

        if ( Definition.DragonBreakable &&
             LivingDragonBreakables.Contains( this ) )
        {
            LivingDragonBreakables.Remove( this );
        }
    }

    public void TryRemoveDeathComponents()
    {
        if ( Dead )
        {
            if ( OnAnyDeadCell() )
            {
                return;
            }

            DeathComponent.RemoveAllDeathComponents();
            DeathComponent = null;

            if ( OnDeathComponentRemoved != null )
                OnDeathComponentRemoved( this );

            if ( Definition.DragonBreakable )
                LivingDragonBreakables.Add( this );

            TryAddTapArrow();

            if( BrataRen.MergeDragons.MDUtils.IsGemLockedChest( this ) )
            {
                BrataRen.MergeDragons.GGAnalyticsHelper.SendChestEvent( "get", Game.Instance.CurrentLevel.ID, Definition, (long)GUID );
            }

            if ( OnBecomeAlive != null )
                OnBecomeAlive( this );
        }
    }

    public bool OnAnyDeadCell()
    {
        return ( m_metaCell != null && m_metaCell.HasAnyDeadCells() );
    }

    public void NeighborCellJustRevived( Cell neighborNowLiving )
    {
        if ( Definition.Event_AdjacentTileRestored != null )
        {
            Definition.Event_AdjacentTileRestored.Invoke( null, new System.Object[]{ this } );
        }
    }

    protected virtual void Update()
    {
        if ( Game.Instance != null &&
            Game.Instance.CurrentLevel == null )
        {
            return;
        }
        if ( Game.IsSimulationPaused() )
        {
            return;
        }

        ///////////////LIFETIME UPDATE/////////////////////////////////////////
        if ( MatchState == MatchStateID.Idle )
        {
            if (DEBUG.CheckErrors_ThisIsASlowOperation &&
				RequiresCellPlacement && 
                m_metaCell != m_targetMetaCell )
            {
                if ( m_metaCell == null )
                    GuiManager.ErrorMessage( "ZOIKS! " + Definition.PrefabName + "'s MetaCell is NULL" );
                else if ( m_targetMetaCell == null )
                    GuiManager.ErrorMessage( "ZOIKS! " + Definition.PrefabName + "'s Target MetaCell is NULL" );
                else
                    GuiManager.ErrorMessage( "ZOIKS!\n      " + Definition.PrefabName + m_metaCell + "\n      != target cell\n      " + m_targetMetaCell );
            }

            Update_FirstIdle();
        }
        else if ( MatchState == MatchStateID.SwoopingToCell )
        {
            Update_SwoopToCell();
        }
        else if ( MatchState == MatchStateID.SwoopingToOffGridLocation )
        {
            Update_SwoopToOffGridLocation();
        }
        else if ( MatchState == MatchStateID.PostSwoopStillSelected )
        {
            if ( !HasActiveTimers() )
                Sleep();
        }
        else if ( MatchState == MatchStateID.Matching )
        {
            Update_Matching();
        }
        else if ( MatchState == MatchStateID.FlyingToUI )
        {
            Update_FlyingToUI();
        }
        else if ( MatchState == MatchStateID.Dying )
        {
            UpdateDying();
        }
        else if ( MatchState == MatchStateID.Icon )
        {
            if ( !HasActiveTimers() )
                Sleep();
        }

        if ( ( MatchState != MatchStateID.Icon &&
               MatchState != MatchStateID.DrawOnly ) )
        {
            UpdateLifetimeAndTimers();
        }
    }
    void LateUpdate()
    {
        if ( MatchState == MatchStateID.Icon )
            return;
        if ( MatchState == MatchStateID.DrawOnly )
            return;

        UpdateZ( false );
        LastPosition = transform.position;
    }

    void UpdateDying()
    {
        if ( Definition.InstaDeathOnDie || m_instakillOverride )
        {
            TriggerDeathLootTableAndKillMe();
        }
        else
        {

            m_deathTimer.Update( Time.deltaTime );
            if ( m_deathTimer.Done )
            {
                TriggerDeathLootTableAndKillMe();
            }
        }
    }
    public void Tween_MoveTo_Root_OnCompleteCallback()
    {
        UpdateZ( true );
    }
    public void UpdateZ( bool forceUpdate = false )
    {
        if ( !forceUpdate )
        {
            if ( !ForceUpdateZ )
            {
                if ( X == LastPosition.x && Y == LastPosition.y )
                {
                    return;
                }

                if ( MatchState == MatchStateID.Idle && !m_selected && !IsABeing ) //otherwise, the x,y isn't accurate but we do need an update (i.e., if we're flying or being carried)
                {
                    return;
                }
            }
        }

        float z = GetProperZDepth();

        SetRootPosition( X, Y, z );
    }

    public float GetProperZDepth()
    {
        float z = 0f;

        if ( Root.transform == null )
            return z;

        if ( MatchState == MatchStateID.BeingCarried )
        {
            if ( Root.transform.parent != null )
            {
                Vector3 p = Root.transform.parent.root.position;
                z = p.y;
            }
        }
        else
        {
            z = Root.transform.position.y + Definition.ZPush;
        }

        return z;
    }

    void Update_FirstIdle()
    {
        if ( m_didFirstIdleUpdate )
        {
            if ( !m_stayAwakeOnIdle )
            {
                if ( !HasActiveTimers() )
                    Sleep();

                return;
            }
        }

        m_didFirstIdleUpdate = true;

        UpdateZ( true );

        TryChainReactionMatch();
    }

    bool HasActiveTimers()
    {
        return (
                    ( m_deathTimer != null && m_deathTimer.Going ) ||
                    ( m_tapRechargeTimer != null && m_tapRechargeTimer.Going ) ||
                    ( m_autoTapTimer != null && m_autoTapTimer.Going ) ||
                    ( m_harvestTimeoutTimer != null && m_harvestTimeoutTimer.Going )
               );
    }

    void UpdateLifetimeAndTimers()
    {
        if ( IsTemporary )
            return;
        
        if ( m_harvestTimeoutTimer != null )
        {
            m_harvestTimeoutTimer.Update( Time.deltaTime );
        }
        
        if ( m_autoTapTimer != null )
        {
            m_autoTapTimer.Update( Time.deltaTime );
            if ( m_autoTapTimer.Done )
            {
                if ( State == MatchStateID.Idle )
                {
                    TriggerTapBehavior();

                    if ( m_tapsLeft > 0 )
                    {
                        m_autoTapTimer.Reset();
                    }
                    else
                    {
                        m_autoTapTimer = null;
                    }
                }
            }
        }

        if ( m_tapRechargeTimer != null )
        {
            m_tapRechargeTimer.Update( Time.deltaTime );
            if ( m_tapRechargeTimer.Done )
            {
                TryReplenishTap();
                m_tapRechargeTimer.Reset();
            }
        }
        
        if ( Definition.DiesAfterTimeout &&
             CanLoseLifetimeRightNow() )
        {
            m_deathTimer.Update( Time.deltaTime );
            if ( m_deathTimer.Done )
            {
                TrySetToSetToDying( DeathReasonID.LifeTimedOut );
            }
        }
    }
}
