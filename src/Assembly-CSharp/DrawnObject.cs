/*
 * Defines the per-instance state and setup of an object placed in a game level: its transform
 * hierarchy, persistent GUID, definition lookup, grid-cell placement, tap and sell data, and match
 * and death flags. Awake wraps the object in a two-level hierarchy (root, then a
 * position-animation child, then the object) and records baseline transform and render values.
 * Start runs MainInitialization once, which resolves a GUID and a definition, names the root, and,
 * inside a level, either places the object in a grid cell or adds death components. It then
 * registers the object in category lists, goals, taps, locks and particles, and raises the spawn
 * event. Match state changes go through SetMatchState, which re-enables the component, while Sleep
 * may disable it again. GUIDs come from a static counter shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;

public partial class DrawnObject : MonoBehaviour, IComparable
{
    /// <summary>
    /// Signature shared by the static events below; each event passes the instance it concerns.
    /// </summary>
    public delegate void DrawnObjectHandler(DrawnObject dobj);
    /// <summary>
    /// These events are static, so one subscriber hears about every instance; of these, only
    /// OnObjectSpawn is raised here, from TriggerObjSpawnEvent near the end of MainInitialization.
    /// </summary>
    public static event DrawnObjectHandler OnMergeStart;
    public static event DrawnObjectHandler OnBecomeAlive;
    public static event DrawnObjectHandler OnObjectSpawn;
    public static event DrawnObjectHandler OnObjectDestroy;

    /// <summary>
    /// These properties are all to help prevent StackOverflowExceptions on Root.name = newname or any internal recursion you can
    /// imagine
    /// </summary>
    #region INTERNAL


    public GameObject m_root;

    #endregion INTERNAL



    #region ALLOWED VIEWING

    /// <summary>
    /// The parent object attached to this DrawnObject that provides access to position, scale, 
    /// rotation, sorting layer, and all other transform data for this DrawnObject.
    /// </summary>
    
    public GameObject Root           { get { return m_root; } }

    // convenient short circuit properties
    private static Level CurrentLevel { get { return Game.Instance.CurrentLevel; } }
    #endregion ALLOWED VIEWING

    public const float k_CarryObjectSize        = 0.4f;
    public const ulong k_NO_GUID                = 0;

    private const float k_SwoopDistanceRatioToCoverPer60thSecond    = 0.125f;
    private const float k_SwoopDistanceTolerance                    = 0.01f;
    private const float k_SwoopForceCompleteTolerance               = 0.15f;
    private const float k_FlyToUISpeed_ScreenCoveredPerSecond       = 1.5f;

    private const float k_MatchSwoopDistanceRatioToCoverPer60thSecond = 0.2f;

    private const bool k_requireDoubleTapToActivate = false;
    /// <summary>
    /// Read in MainInitialization: an off-grid object loaded from a save gets death components only
    /// when this is true.
    /// </summary>
    public bool WasDeadWhenSaved = false;
    

    #region ATTRIBUTES
    /// <summary>
    /// Cache filled lazily by the Renderer property.
    /// </summary>
    private UnityEngine.Renderer m_renderer;
    /// <summary>
    /// Kept as loaded for saved objects, otherwise drawn from the shared counter; see SetGuid.
    /// </summary>
    private ulong m_guid;
    /// <summary>
    /// Decimal text of m_guid, refreshed by ResetToNewGuid and used in the root's name and in logs.
    /// </summary>
    private string m_guidString;
    protected bool m_dragonPowerTalliedThisLoad;
    public bool m_destroyedProperly;
    public bool m_onDestroyCalled;

    public int m_lastHarvestTapChargeTotalForShrink = 0;

    private bool m_readyToBeDestroyedOnMatchComplete = false;
    #endregion ATTRIBUTES






    #region RESOURCES
    /// <summary>
    /// With Definition.InfiniteTaps, this count is ignored by HasTapsAvailable.
    /// </summary>
    public int m_tapsLeft;
    public TapsLeft_Visualizer m_tapVisualizer;
    public bool m_hasDynamicSellValue;
    public int m_dynamicSellValue;
    public bool m_onTapCostPaid;
    public GameObject m_lock;
    public GameObject m_tapArrow;

    public int m_startingTaps;
    
    public float HP;
    public bool Killed;
   
    public bool LoadedFromSave;
    #endregion RESOURCES



    #region STRENGTH
    private float m_dynamicStrength;

    #endregion STRENGTH




    #region OBJECT LABEL



    public Component_ObjectLabel ObjectLabel;
    #endregion OBJECT LABEL




    #region DEATH REASON
    public event DeathComponentAddedDelegate OnDeathComponentAdded;
    public event DeathComponentRemovedDelegate OnDeathComponentRemoved;

    /// <summary>
    /// A non-null value is exactly what makes Dead true.
    /// </summary>
    public Component_FilledWithDeath DeathComponent;
    #endregion DEATH REASON

    #region LOOT
    /// <summary>
    /// Created on first read of CustomLootBundle; HasCustomLoot reads the field directly.
    /// </summary>
    LootBundle m_customLootBundle;
    #endregion LOOT

    #region KILL
    protected bool m_destroyedImmediately;
    #endregion KILL



    #region TRANSFORM DATA
    /// <summary>
    /// When true, MainInitialization skips TryAddDeathComponents for objects that do not need a
    /// cell.
    /// </summary>
    public bool MakeImmuneToDeathOnCreation;
    /// <summary>
    /// Child of the root created in Awake and the direct parent of this object; its local offset is
    /// added to the root position to give DrawnX and DrawnY.
    /// </summary>
    private GameObject m_localPositionAnimTarget;
    /// <summary>
    /// Baseline scale compared in AtOriginalLocalTransform; Awake copies it into m_originalScale as
    /// well.
    /// </summary>
    public Vector3 m_restingScale;
    public Vector3 m_originalScale;
    public Vector3 m_originalPosition;
    public Quaternion m_originalRotation;
    public float m_originalHeightOffsetToTop;
    public int m_originalSortingLayerID;
    #endregion TRANSFORM DATA



    #region DEFINITION

    public MatchObjectDefinition Definition;
    /// <summary>
    /// RequiresCellPlacement prefers this definition over the local flag, even when Definition
    /// differs.
    /// </summary>
    public MatchObjectDefinition OriginalDefinition;

    /// <summary>
    /// Set at the end of MainInitialization, and only for objects that are not temporary.
    /// </summary>
    private bool isOriginalObjectInitialized = false;


    #endregion DEFINITION



    #region CONNECTIONS

    /// <summary>
    /// Stays null until users are added; HasUsers treats null and empty alike.
    /// </summary>
    private List<DrawnObject> m_users = null;
    #endregion CONNECTIONS

    #region HARVESTER
    private List<Monster> m_harvesters    = new List<Monster>();

    int m_harvestChargesLeft;
    /// <summary>
    /// Starts at -1 rather than 0.
    /// </summary>
    int m_startingHarvestCharges = -1;
    public Timer m_harvestTimeoutTimer;
    #endregion HARVESTER

    #region AUTOMATIC TAP
    public Timer m_autoTapTimer;
    public Timer m_tapRechargeTimer;
    #endregion AUTOMATIC TAP
   
    #region SPAWNER
    public Component_Spawner m_spawnComponent;
    bool spawnComponentExists;
    #endregion SPAWNER

    #region PROJECTILE LAUNCHER

    public Component_ProjectileLauncher m_projectileLauncher;

    #endregion



    #region HOME (see Monster class to see children with this component)
    public Component_MonsterHome m_homeComponent;

    #endregion HOME


    #region SPAWNER

    public int m_spawnChargesLeft;

    #endregion SPAWNER

    #region DEATH
    DeathReasonID m_deathReason;
    #endregion

    #region DRAG MOMENTUM        
    public Vector3 LastPosition;
    private Component_DragMomentum m_dragMomentum;
    #endregion



    #region GRID
    private string PrefabName;
    private int WidthCell;
    private int HeightCell;
    private bool _requiresCellPlacement;
    /// <summary>
    /// MainInitialization uses this property to decide on cell placement but uses
    /// Definition.RequiresCellPlacement to decide on drag momentum, so the two checks can disagree
    /// when Definition and OriginalDefinition differ.
    /// </summary>
    public bool RequiresCellPlacement
    {
    	get
    	{
			if( OriginalDefinition != null )
			{
				return OriginalDefinition.RequiresCellPlacement;
			}
			else
			{
				return _requiresCellPlacement;
			}
    	}
    }
    #endregion GRID





    #region SELECTION/HIGHLIGHT
    bool m_selected;
    GameObject m_highlight;

    public bool Selected { get { return m_selected; } }
    /// <summary>
    /// Highlight state is derived only from whether a highlight object exists.
    /// </summary>
    public bool Highlighted { get { return m_highlight != null; } }
    #endregion SELECTION/HIGHLIGHT



    #region GREEN DOWN ARROW
    private DrawnObject m_greenDownArrow;
    #endregion GREEN DOWN ARROW



    #region BOARD DATA
    /// <summary>
    /// The meta cell that controls the cell on the game grid that this DrawnObject occupies.
    /// </summary>
    public MetaCell m_metaCell;
    MetaCell m_targetMetaCell;
    #endregion BOARD DATA



    #region OFF GRID SWOOP
    Vector2 m_offGridSwoopTarget;
    bool m_userDirectedOffGridSwoop;
    #endregion OFF GRID SWOOP



    #region ON GRID SWOOP
    public bool m_userDirectedOnGridSwoop;
    #endregion ON GRID SWOOP


    #region SWOOP CALLBACK


    private System.Collections.Generic.List<DrawnObject> m_matchPartners;
    private System.Collections.Generic.List<DrawnObject> m_pushList;

    public System.Collections.Generic.List<DrawnObject> MatchPartners
    {
        get { return m_matchPartners; }
        set { m_matchPartners = value; }
    }
    #endregion SWOOP CALLBACK 

    #region SHRINK AND DIE
    Timer m_deathTimer;
    public const float k_timeToShrinkAndDie = 0.5f;
    #endregion SHRINK AND DIE

    #region INSTAGIB
    bool m_instakillOverride;
    #endregion INSTAGIB

    #region ANIM COMPONENT

    private Component_BaseAnimTween m_baseAnimComponent;
    public Component_BaseAnimTween BaseAnimComponent { get { return m_baseAnimComponent; } }
    #endregion ANIM COMPONENT



    #region TWEEN TO UI
    private GameObject m_uiTarget;
    private Game.Delegate_VoidNoParams m_hitUICallback;
    #endregion TWEEN TO UI

    #region CONSTRUCTION
    public Component_Constructible Constructible;
    #endregion CONSTRUCTION

    #region WORKABLEON
    public WorkableOn WorkableComponent;
    #endregion WORKABLEON

    #region FRESH CONSTRUCTION
    public bool m_justBuilt;
    #endregion FRESH CONSTRUCTION

    #region Z STUFF
    public bool ForceUpdateZ;
    #endregion Z STUFF

    #region ADD DEATH COMPONENT STUFF
    bool didDestroyComponent;
    #endregion ADD DEATH COMPONENT STUFF

    #region PROGRESS METER
    private const int k_minDynamicMeterWidth     = 100;

    private Component_ProgressMeter m_meter;
    private Timer m_meterTimeout;
    private const float k_secondsToTimeoutHPMeter = 6.0f;
    #endregion PROGRESS METER

    #region MATCH
    DrawnObject m_matchTarget;

    /// <summary>
    /// Match counters; NumItemsUsedInMatch combines the overflow and remainder values.
    /// </summary>
    int m_extraMatchTriples;
    int m_bonusMatchOutputsFrom5Matches;
    int m_matchInputOverflowPast3;
    int m_matchObjectRemainders;
    int m_dragonPowerCreatedInMatch;

    public bool MasterCreatedByMatch;
    public bool IsLeftoverFromMatch;

    bool m_checkedForChainReactions          = false;
    #endregion MATCH

    #region CHAIN BONUS
    public ulong MatchChainOriginatorGuid;
    public bool CreatedByMatch;
    public bool WasTheMasterMatchOutput;
    #endregion CHAIN BONUS

    #region MAP LOADING
    public bool CreatedDuringFreshMapLoad;
    #endregion MAP LOADING

    #region IDLE

    private bool m_didFirstIdleUpdate;
    private bool m_stayAwakeOnIdle = false;

    #endregion IDLE

    #region CHAIN REACTION
    public int ChainReactionDepth;
    #endregion CHAIN REACTION

    #region ICONS
    public GameObject Icon_SuperRootForAnchor;
    public bool IsIcon;
    private IconOptions _iconOptions;
    #endregion ICONS

    #region RESERVED_OBJECT_ID
    public Component_ObjectContainer ObjContainer;
    #endregion RESERVED_OBJECT_ID

    #region AUDIO
    public AudioClip OnTapAudioOverride;
    #endregion AUDIO

    #region DRAGON ATTACKING
    /// <summary>
    /// Raised and lowered by the Attackers_ pair of methods; HasDragonAttackers reads it.
    /// </summary>
    int m_numDragonAttackers;

    #endregion DRAGON ATTACKING

    #region DROP LOOT ORB
    public bool DroppedFromInstanceLoot;
    public string AssignedBundleID;

    #endregion DROP LOOT ORB


    #region CHANGE OBJECT INSTANCE TO DEFINITION

    protected bool m_initialized;
    /// <summary>
    /// Frame numbers recorded in Awake and in MainInitialization respectively.
    /// </summary>
    private int instantiationFrame;
    private int initializationFrame;

    private TimeStamp  m_tapToSendDragonTimeStamp;
    private const float k_secondsTimeoutAfterTapToActivateBeforeDoubleTapSendsDragon = 2.5f;

    #endregion CHANGE OBJECT INSTANCE TO DEFINITION

    private int m_tweenRotateThrottle = 0;
	public int m_tweenBuildVFXThrottle = 0;
	
	
    #region MATCH STATE
    /// <summary>
    /// Changed only through SetMatchState, so every change also wakes the component.
    /// </summary>
    MatchStateID _matchState = MatchStateID.None;

    protected MatchStateID MatchState { get { return _matchState; } }
    public MatchStateID State { get { return MatchState; } }

    	
	/// <summary>
	/// Null-safe: false both before the list exists and when it is empty.
	/// </summary>
	public bool HasUsers { get { return m_users != null && m_users.Count > 0; } }
    #endregion MATCH STATE

    #region HOME
    /// <summary>
    /// When the component is missing, this logs an error but still returns null, so callers must
    /// handle null.
    /// </summary>
    public Component_MonsterHome Home
    {
        get
        {
            if (m_homeComponent == null)
                GuiManager.ErrorMessage("Calling the Home property on DrawnObject on an object that has it set to null. This should never be possible.");

            return m_homeComponent;
        }
    }
    #endregion HOME

    /// <summary>
    /// X, Y and Z return 0 when there is no root; Position2D below has no such guard.
    /// </summary>
    public float X { get { if (m_root == null) return 0; return m_root.transform.position.x; } }
    public float Y { get { if (m_root == null) return 0; return m_root.transform.position.y; } }
    public float Z { get { if (m_root == null) return 0; return m_root.transform.position.z; } }

    public Vector2 Position2D
    {
        get
        {
            Vector3 pos = m_root.transform.position;
            return new Vector2(pos.x, m_root.transform.position.y);
        }
    }
    /// <summary>
    /// Root position plus the animation child's local offset; with the root at (2, 3) and an offset
    /// of (0, 0.5), the drawn position is (2, 3.5) at the root's Z.
    /// </summary>
    public Vector3 DrawnObjectPosition { get { return new Vector3(DrawnX, DrawnY, Z); } }
    public Vector2 DrawnObjectPosition2D { get { return new Vector2(DrawnX, DrawnY); } }

    public float DrawnX { get { return X + m_localPositionAnimTarget.transform.localPosition.x; } }
    public float DrawnY { get { return Y + m_localPositionAnimTarget.transform.localPosition.y; } }



    /// <summary>
    /// Lifts the drawn point by half the renderer's world height; for a height of 1.2, the result
    /// sits 0.6 above DrawnY.
    /// </summary>
    public Vector3 PositionTopCenter { get { return new Vector3(DrawnX, DrawnY + Renderer.bounds.size.y / 2, Z); } }
    /// <summary>
    /// Vector from the renderer's bounds center to this object's transform.
    /// </summary>
    public Vector3 DrawnPivotOffsetFromCenter
    {
        get
        {
            return transform.position - Renderer.bounds.center;
        }
    }
    public Vector3 DrawnCenter { get { return Renderer.bounds.center; } }


    /// <summary>
    /// World-space bounds from the renderer, so these values include scale; the Half* values are
    /// the bounds extents.
    /// </summary>
    public float Width { get { return Renderer.bounds.size.x; } }
    public float Height { get { return Renderer.bounds.size.y; } }
    public float HalfWidth { get { return Renderer.bounds.extents.x; } }
    public float HalfHeight { get { return Renderer.bounds.extents.y; } }

    


    /// <summary>
    /// Looks on this GameObject first, then in its children; while neither has a renderer, every
    /// call searches again and returns null.
    /// </summary>
    public UnityEngine.Renderer Renderer
    {
        get
        {
            if (m_renderer == null)
                m_renderer = gameObject.GetComponent<UnityEngine.Renderer>();

            if (m_renderer == null)
                m_renderer = gameObject.GetComponentInChildren<UnityEngine.Renderer>();
            return m_renderer;
        }
    }
    public ulong GUID { get { return m_guid; } }
    public string GUID_String { get { return m_guidString; } }
    
    /// <summary>
    /// Type-checked downcasts that return null instead of throwing when the type does not match.
    /// </summary>
    public Monster AsMonster
    {
        get
        {
            return this is Monster ? (Monster)this : null;
        }
    }

    public Enemy AsEnemy
    {
        get
        {
            return this is Enemy ? (Enemy)this : null;
        }
    }

    public Being AsBeing
    {
        get
        {
            return this is Being ? (Being)this : null;
        }
    }
    /// <summary>
    /// Infinite taps make this true even when m_tapsLeft is 0 or negative.
    /// </summary>
    public bool HasTapsAvailable { get { return m_tapsLeft > 0 || Definition.InfiniteTaps; } }


    #region SwitchingModes
    #endregion switching modes


    #region SELL VALUES

    /// <summary>
    /// Returns the sell value of the object, based on the game's current mode (Raid/Home).
    /// If there is a dynamically assigned value via SetDynamicSellValue(), that will be returned.
    /// </summary>
    public int SellValue
    {
        get
        {
            // Only home and event areas have sell values; the dynamic value wins, and otherwise
            // the definition is asked, passing whether this is an event area. Every other area
            // yields 0.
            if (Game.InAHomeArea || Game.InAnEventArea)
                return m_hasDynamicSellValue ? m_dynamicSellValue : Definition.GetSellValue(Game.InAnEventArea);

            return 0;
        }
    }

    /// <summary>
    /// If a level's LevelSellData defines a sell value for an item, the base def value is ignored.  If this
    /// instance is assigned a dynamic sell value, the Level's sell data is ignored.
    /// 
    /// This was implemented for lootorbs that contain a win item.  The orb had to have the sell value of the
    /// contained win item.
    /// </summary>
    /// <param name="coinAmount"></param>
    public void SetDynamicSellValue(int coinAmount)
    {
        // Once set, SellValue returns coinAmount in home and event areas instead of the
        // definition's value.
        m_hasDynamicSellValue = true;
        m_dynamicSellValue = coinAmount;
    }

    #endregion SELL VALUES


    #region ON TAP GEM COST


    public bool OnTapRequiresPayment
    {
        get
        {
            // All three must hold: a positive gem cost, not yet paid, and a home area. TapBehavior
            // is dereferenced without the null check that WasUnlockedWithGems makes.
            return Definition.TapBehavior.OnTapGemCost > 0 && !m_onTapCostPaid && CurrentLevel.Data.IsAHomeArea;
        }
    }

    public bool WasUnlockedWithGems
    {
        get
        {
            // Returns false early outside home areas, without tap behavior, or without a gem cost;
            // only then does the paid flag count.
            if( !CurrentLevel.Data.IsAHomeArea )
                return false;

            if( Definition.TapBehavior == null )
                return false;

            if( !Definition.TapBehavior.HasOnTapGemCost )
                return false;
            
            return m_onTapCostPaid;
        }
    }

    
    #endregion ON TAP GEM COST







    #region STRENGTH
    /// <summary>
    /// Accessing this only works if the item definition has a match action column. Use with CAUTION.
    /// </summary>
    public float Strength
    {
        get
        {

            // Dynamic strength is stored per instance; otherwise the value always comes from the
            // definition.
            if (Definition.UsesDynamicStrength)
                return m_dynamicStrength;

            return Definition.GetStrength();
        }
        set
        {
            // When the definition does not use dynamic strength, the value is dropped and an error
            // is logged.
            if (Definition.UsesDynamicStrength)
                m_dynamicStrength = value;
            else
                GuiManager.ErrorMessage("Trying to set dynamic Strength value on an object that doesn't use dynamic strength: " + this);
        }
    }
    #endregion STRENGTH


    #region DEATH
    public bool Dead { get { return DeathComponent != null; } }
    #endregion DEATH

    #region LOOT
    public LootBundle CustomLootBundle
    {
        get
        {
            // Reading the getter creates an empty bundle, so checks for loot should use
            // HasCustomLoot to avoid allocating one.
            if( m_customLootBundle == null )
                m_customLootBundle = new LootBundle();

            return m_customLootBundle;
        }
        set
        {
            m_customLootBundle = value;
        }
    }

    public bool HasCustomLoot { get { return m_customLootBundle != null && m_customLootBundle.Count > 0; } }
    #endregion LOOT
    

    #region LOCAL TRANSFORM DATA
    public GameObject LocalPositionAnimTarget { get { return m_localPositionAnimTarget; } }
    public bool AtOriginalLocalTransform
    {
        get
        {
            // A missing animation child logs an error and reports the object as already at its
            // original transform.
            if (m_localPositionAnimTarget == null)
            {
                GuiManager.ErrorMessage(name + " was supposed to have a valid m_localPositionAnimTarget as all DrawnObjects do, but it didn't have one. Maybe this object was re-parented improperly.");
                return true;
            }

            // Unity's == on Vector3 and Quaternion is approximate, so tiny float drift still
            // counts as original. Position is checked on the animation child, while rotation and
            // scale are checked on this object.
            return m_localPositionAnimTarget.transform.localPosition == m_originalPosition &&
                   transform.localRotation == m_originalRotation &&
                   transform.localScale == m_restingScale;
        }
    }
    #endregion LOCAL TRANSFORM DATA



    #region TEMP OBJECT
    public bool IsTemporary { get; private set; }

    #endregion TEMP OBJECT



    #region TYPE
    /// <summary>
    /// Each of these type checks goes through Globals.IsKindOf rather than the As* casts above.
    /// </summary>
    public bool IsAMonster
    {
        get
        {
            return Globals.IsKindOf<Monster>(this);
        }
    }
    public bool IsABeing
    {
        get
        {
            return Globals.IsKindOf<Being>(this);
        }
    }

    public bool IsAnEnemy
    {
        get
        {
            return Globals.IsKindOf<Enemy>(this);
        }
    }
    #endregion TYPE



    #region IDLE
    /// <summary>
    /// Every state change also re-enables the component via WakeUp, and it clears any stay-awake
    /// request.
    /// </summary>
    protected void SetMatchState(MatchStateID value)
    {
        _matchState = value;
        WakeUp(false);
    }

    /// <summary>
    /// Enabling the component resumes Unity's per-frame callbacks; the flag records whether the
    /// object should stay awake while idle.
    /// </summary>
    protected virtual void WakeUp(bool stayAwakeOnIdle)
    {
		m_stayAwakeOnIdle = stayAwakeOnIdle;
        if(!enabled)
        	enabled = true;
    }

    protected virtual void Sleep()
    {
        m_stayAwakeOnIdle = false;
        // Disabling happens only when the update optimisation is enabled in the app config;
        // otherwise the object stays enabled.
        if( MergeDragonsAppConfig.UPDATE_OPTIMISATION_ENABLED && enabled )
            this.enabled = false;
    }
    #endregion IDLE



    #region SWOOP

    /// <summary>
    /// The leader of a match is the object whose match target is itself.
    /// </summary>
    public bool IsMatchLeader { get { return m_matchTarget == this; } }

    /// <summary>
    /// Starts from a base of 3, adds the overflow and subtracts the remainders; for example, an
    /// overflow of 2 and 1 remainder gives 3 + 2 - 1 = 4.
    /// </summary>
    int NumItemsUsedInMatch { get { return 3 + m_matchInputOverflowPast3 - m_matchObjectRemainders; } }
    #endregion SWOOP



    #region GIVE CREATION POINTS
    #endregion GIVE CREATION POINTS



    #region DEATH TIMER

    #endregion DEATH TIMER


    #region INSTAGIB OVERRIDE



    #endregion INSTAGIB OVERRIDE










    #region PROGRESS METER

    public bool HasProgressMeter { get { return m_meter != null; } }
     
    #endregion PROGRESS METER




    #region DRAGON ATTACKING
    /// <summary>
    /// Callers must pair each start with a finish, because HasDragonAttackers is true while the
    /// count is above 0.
    /// </summary>
    public void Attackers_DragonStartedAttacking()
    {
        ++m_numDragonAttackers;
    }

    public void Attackers_DragonFinishedAttacking()
    {
        --m_numDragonAttackers;
    }

    public bool HasDragonAttackers { get { return m_numDragonAttackers > 0; } }
    #endregion DRAGON ATTACKING



    #region UNITY

    protected virtual void Awake()
    {
        // Paired with initializationFrame, which MainInitialization sets later.
        instantiationFrame = Time.frameCount;
        
        m_baseAnimComponent = GetComponent<Component_BaseAnimTween>();
        Constructible = GetComponent<Component_Constructible>();
        WorkableComponent = GetComponent<WorkableOn>();
        
        // A collider check runs only in slow debug mode; an object with none of the three 2D
        // colliders is destroyed at once and Awake stops before building the hierarchy.
        if (DEBUG.CheckErrors_ThisIsASlowOperation)
        {
            if (GetComponent<BoxCollider2D>() == null &&
               GetComponent<PolygonCollider2D>() == null &&
               GetComponent<CircleCollider2D>() == null)
            {
                GuiManager.ErrorMessage("Trying to Awake() a DrawnObject [" + this + "], but it has no BoxCollider2D or PolygonCollider2D component. It needs one of the two.");
                DestroyDrawnObject_Immediate(DeathReasonID.Error);
                return;
            }
        }



        // A root should be assigned in the editor. If it is missing, an error is logged only when
        // the object has a parent, but a new root is created in either case, placed at this
        // object's position and made its parent.
        if (m_root == null)
        {
            if (transform.parent != null)
            {
                GuiManager.ErrorMessage(name + ": ERROR>> Root needs to be set in the editor on the DrawnObject component. Drag the root object into the root field.");
            }

            m_root = Globals.CreateFromPrefab("Root");
            m_root.transform.position = transform.position;
            transform.parent = m_root.transform;
        }
        
        
        // A second instance of the Root prefab becomes the animation child. It is placed at the
        // same world position under the root, and this object is re-parented beneath it, so
        // animating the child's local position moves the drawn image while X and Y still read the
        // root.
        m_localPositionAnimTarget = Globals.CreateFromPrefab("Root");
        m_localPositionAnimTarget.name = "PosAnimTarget";
        m_localPositionAnimTarget.transform.position = transform.position;
        m_localPositionAnimTarget.transform.parent = m_root.transform;

        transform.parent = m_localPositionAnimTarget.transform;
        // This local position becomes the baseline that AtOriginalLocalTransform compares against.
        m_originalPosition = m_localPositionAnimTarget.transform.localPosition;
        
        m_restingScale = transform.localScale;
        m_originalScale = m_restingScale;
        m_originalRotation = transform.localRotation;
        
        

        // The offset is measured from the root to the top of the renderer bounds; with a bounds
        // max y of 4.5 and the root at y 3, it is 1.5.
        m_originalSortingLayerID = Renderer.sortingLayerID;
        m_originalHeightOffsetToTop = Renderer.bounds.max.y - m_root.transform.position.y;
    }

    private void InitAsIcon(IconOptions options = default(IconOptions))
    {
        // Icon state together with IsIcon makes MainInitialization prefix the root name with
        // "ICON: " and skip all level setup.
        this.SetMatchState(MatchStateID.Icon);        
        this.IsIcon = true;
        this._iconOptions = options;
    }

    public void InitAsKeyhole()
    {
        // Keyhole objects still get level setup, but Init_TrySatisfyGoals returns at once for them
        // and the tap, lock and creation steps are skipped.
        this.SetMatchState(MatchStateID.Keyhole);
    }

    public void InitAsDrawOnly()
    {
        // Also sets IsIcon, so draw-only objects get the "ICON: " name prefix as well.
        this.SetMatchState(MatchStateID.DrawOnly);
        this.IsIcon = true;
    }


    private void SetGuid()
    {
        // A loaded object keeps its saved GUID and pushes the shared counter past it. If the
        // counter is 10 and a loaded GUID is 15, the highest becomes 15 and the counter 16; a
        // later loaded GUID of 12 changes nothing. New objects take the next counter value.
        if( LoadedFromSave )
        {
            if (m_guid > s_highestGuidFound)
            {
                s_highestGuidFound = m_guid;
                if (s_highestGuidFound >= s_guidCounter)
                {
                    s_guidCounter = s_highestGuidFound + 1;
                }
            }
        }
        else
        {
            ResetToNewGuid();
        }
    }

    private void ResetToNewGuid()
    {
        // Takes the current counter value and then increments it, so every call yields a value the
        // counter has moved past.
        m_guid = s_guidCounter;
        ++s_guidCounter;
        m_guidString = m_guid.ToString();
    }

    private void AddToGuidMap()
    {
        // On a collision, keeps drawing fresh GUIDs until one is free, logging each change from
        // old to new, and only then registers this object.
        while( GuidMap.ContainsKey(GUID) )
        {
            string oldGuid = m_guidString;
            ResetToNewGuid();
            string newGuid = m_guidString;

            Globals.RecordLog( string.Format("Trying to add dupe GUID to GUID map: {0}, resetting guid {1} -> {2}", Root.name, oldGuid, newGuid) );
        }
        GuidMap.Add(GUID, this);
    }

    protected virtual void Start()
    {
        // MainInitialization is public and guarded, so an earlier external call makes this one
        // return immediately.
        MainInitialization();
    }

    public virtual void MainInitialization()
    {
        // Guards against a second run, for example one external call followed by Start.
        if (m_initialized)
            return;

        m_initialized = true;
        initializationFrame = Time.frameCount;

        // The GUID is resolved before the death check, so even an object found dead advances the
        // shared counter or high-water mark.
        SetGuid();

        // An object already in the Death state stops here after logging, without a definition
        // lookup or registration.
        if(State == MatchStateID.Death)
        {
            // didn't get to destroy gameObject in awake because it has added components.
            GuiManager.ErrorMessage("Object is running Start() but is dead: " + name);
            return;
        }


        // Without an assigned definition, looks one up by the GameObject name, then by that name
        // plus "_Root". If neither exists, it destroys the whole root; Unity's Destroy takes
        // effect at the end of the frame, which is why the method returns at once.
        if (Definition == null)
        {
            if( MatchObjectDefinition.Definitions.ContainsKey(
                name) )
            {
                SetDefinition(MatchObjectDefinition.Definitions[name]);
            }
            else if(MatchObjectDefinition.Definitions.ContainsKey(
                name + "_Root"))
            {
                SetDefinition(MatchObjectDefinition.Definitions[name + "_Root"]);
            }
            else
            {
                GuiManager.ErrorMessage("** NOT attaching definition to: " + name);
                // Match object didn't get a definition set external to this object. We must have
                // found it ourselves if we're here... A prefab or from the editor, Just kill it.

                // Changed to totally destroy because we don't want that error to show up when loading
                // another island from home since we'd just disabled ourselves and were hanging around
                // until the next time we went to an island level!
                UnityEngine.Object.Destroy(Root);
                return;
            }
        }

        // With a PrefabName of "Rock" and a GUID of 42, the root is named "Rock [42]", or "ICON:
        // Rock [42]" for icons.
        if (IsIcon)
            Root.name = "ICON: " + Definition.PrefabName + " [" + m_guidString + "]";
        else
            Root.name = Definition.PrefabName + " [" + m_guidString + "]";
        
        // Icon and draw-only objects stop after naming; everything below is for objects that live
        // in a level.
        if(this.MatchState != MatchStateID.Icon && this.MatchState != MatchStateID.DrawOnly)
        {
            InitLocalDataFromDefinition_Universal();

            // We can get here in the editor where there is no current level. 
            //but we don't need any of the code below to run in the editor.
            if (Game.Instance.CurrentLevel == null)
                return;
    
            #region DRAGON PARK
            // Placement runs only for cell-bound objects that have no cell yet and are not being
            // carried. The cell lookup happens only while the level's LoadComplete is false; once
            // it is true, m_metaCell stays null here.
            if (RequiresCellPlacement && m_metaCell == null && this.MatchState != MatchStateID.BeingCarried)
            {
                MetaCell possEmptyMetaCell = null;
                bool deferPlacement = false;

                if (Game.Instance.CurrentLevel.LoadComplete == false) // Spawn cases
                    possEmptyMetaCell = Singleton<Board>.Instance.GetMetaCell_CenteredOn(X, Y, this, true);
                else
                    deferPlacement = true;        // defer placement for LOAD cases

                if (!deferPlacement)
                {
                    // When no cell is found, or when the found cell is already occupied, the
                    // object is turned into a loot orb and this instance is destroyed immediately
                    // with an Error reason.
                    if (possEmptyMetaCell == null)
                    {
                        Globals.RecordLog(string.Format("Could not get meta cell for: {0}. Board is too full. Putting it into a loot orb intead.", this));
                        LootOrb.CreateFromInstance(this);
                        DestroyDrawnObject_Immediate(DeathReasonID.Error);
                        return;
                    }

                    // The root snaps to the cell's coordinates before the cell is occupied.
                    SetRootPosition(possEmptyMetaCell.X, possEmptyMetaCell.Y); // always snap to cell if we're actually putting this one into a cell.
                    if (!possEmptyMetaCell.Occupied)
                    {
                        this.OccupyMetaCell(possEmptyMetaCell);
                    }
                    else
                    {
                        // occupied already... 
                        Globals.RecordLog(string.Format("{0} is trying to occupy a cell that's already occupied, at {1}", this.Root.name, possEmptyMetaCell));
                        LootOrb.CreateFromInstance(this);
                        DestroyDrawnObject_Immediate(DeathReasonID.Error);
                        return;
                    }
                }
                else
                {
                    // Do nothing. We don't know where the properly saved location of this object is YET, but the load system will
                    // call DeserializeMetaCell (which assigns m_metacell) immediately after Load's creation call to LootManager which
                    // occurs immediately after this.
                }
            }
            else if (RequiresCellPlacement == false && MakeImmuneToDeathOnCreation == false)
            {
                if (LoadedFromSave == false)
                    TryAddDeathComponents();
                else if( WasDeadWhenSaved )
                    TryAddDeathComponents();
            }
            #endregion DRAGON PARK

            
            // Category lists are filled before Init_TrySatisfyGoals, which reads
            // DrawnObjectLists[Definition] for the level-completion check.
            AddToCategoryLists();            
            InitLocalDataFromDefinition_InLevelOnly();
            RefreshShrinkScaleFromTapOrHarvest();



            #region GOALS
            Init_TrySatisfyGoals();
            #endregion GOALS



            // Drag momentum is added only for draggable definitions that do not need a cell.
            if (Definition.Draggable && Definition.RequiresCellPlacement == false)
                m_dragMomentum = this.gameObject.AddComponent<Component_DragMomentum>();


            #region BLUEPRINT FUNCTIONS
            // The definition's created hook is invoked as a static call (null target) with this
            // object as its only argument.
            if (Definition.Event_CreatedFunction != null)
                Definition.Event_CreatedFunction.Invoke(null, new object[1] { this });
            #endregion BLUEPRINT FUNCTIONS





            #region IN BAND ONLY STUFF
            // Keyhole objects skip the tap visuals, creation points, chain bonus, lock, arrow, win
            // particles, creation dialog and dragon power tracking.
            if (this.MatchState != MatchStateID.Keyhole && this.MatchState != MatchStateID.DrawOnly)
            {


                    
                #region TAP VISUAL INIT
                TryInitTapVisualizer();
                #endregion TAP VISUAL INIT





                #region CREATION POINTS
                TryGiveCreationPoints();
                #endregion CREATION POINTS





                #region CHAIN BONUS
                TryCreateChainBonusEssence();
                #endregion CHAIN BONUS





                #region TAP LOCK
                TryAddLock();
                #endregion TAP LOCK





                #region TAP ARROW
                TryAddTapArrow(false);
                #endregion TAP ARROW





                #region WIN OBJECTS
                TryAddWinObjectParticles();
                #endregion WIN OBJECTS





                #region CREATION DIALOG
                TryShowCreationDialog();
                #endregion CREATION DIALOG





                #region TRACK NEW PLAYER DRAGON POWER
                TryTrackNewDragonPower();
                #endregion TRACK NEW PLAYER DRAGON POWER

            }





            // Fog runs this step in any state that reaches here: its Z is updated once and the
            // component is disabled.
            if(this.Definition.IsFog)
            {
                UpdateZ(true);
                this.enabled = false;
            }

            #endregion IN BAND ONLY STUFF




            // Monsters do not raise the spawn event from this point.
            if (this.IsAMonster == false)
                TriggerObjSpawnEvent();

        

            // we now have the proper GUID
            if (this.IsTemporary == false)
            {
                // Temporary objects never set this flag.
                isOriginalObjectInitialized = true;
            }
        }
    }

    protected void TriggerObjSpawnEvent()
    {
        // Checked for null because a static event with no subscribers is null.
        if (OnObjectSpawn != null)
            OnObjectSpawn(this);
    }


    private void Init_TrySatisfyGoals()
    {
        // Keyed items skip this for now!
        if (this.State == MatchStateID.Keyhole)
            return;

        // Creation effects apply to new objects and to summoned monsters, even when loaded.
        // Objects made during a fresh map load skip the create action and discovery but still
        // count toward HaveObjects.
        if (LoadedFromSave == false || (IsAMonster && AsMonster.Summoned))
        {
            // Can create/destroy goals are satisfied by the creation of objects

            if ( CreatedDuringFreshMapLoad == false)
            {
                // The discovery state is captured before the calls that may change it, so the
                // analytics event fires only on the move from Undiscovered to
                // JustDiscoveredAndUnlockable, and never for fog.
                var oldState      = this.Definition.m_discoveryState;

                GameActionHandler.RegisterAction(GameActionTypeID.Create, this, 1);
                Menu_ItemsDiscovered.TryItemDiscovered(this);
                DragonBookPip.TryUpdateDragonBookPIP(this);
    

                if( !this.Definition.IsFog && oldState == DiscoveryItemStateID.Undiscovered && 
                    this.Definition.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable )
                {
                    // The unsigned GUID is cast to long for the analytics call.
                    GGAnalyticsHelper.SendDiscoverEvent( CurrentLevel.ID, this.Definition, (long) this.GUID );
                }
            }

            GoalManager.HaveObjects(this);


            if (Game.InAHomeArea && Definition.TrackCreationInHomeLevels)
            {
                // The count of this type is passed to tracking only in home areas and only for
                // definitions flagged for creation tracking.
                int amt = GetObjectCountOfType(Definition);
                Track.ObjectCreated(Game.Instance.CurrentLevel.Data.LevelID, this, amt);
            }
        }


        // done immediately to avoid being destroyed the next frame
        if (Definition.PrefabName == CurrentLevel.Data.LevelCompletion_PrefabName)
        {
            // Runs for every object whose prefab matches the level's completion prefab, whether
            // loaded or new, and is given all live objects of that definition.
            GoalManager.CheckForLevelCompletion(DrawnObjectLists[Definition]);
        }
    }

    private void TryInitTapVisualizer()
    {
        // Only when no visualizer is assigned, the definition has tap behavior, and the object has
        // children; a visualizer found among the children is refreshed so it shows the current tap
        // count.
        if (m_tapVisualizer == null && Definition.TapBehavior != null && transform.childCount > 0)
        {
            // search for child visualizer if this Awoke from load
            m_tapVisualizer = GetComponentInChildren<TapsLeft_Visualizer>();

            if (m_tapVisualizer != null)
                m_tapVisualizer.TapAmountChanged();
        }
    }
    #endregion UNITY
}
