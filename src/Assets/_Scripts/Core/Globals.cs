/*
 * Holds game-wide tuning values plus a wide set of static helpers, hosted on a singleton
 * component. Init must run before the tuning statics are read, because LoadGlobalVariables fills
 * them, and statics on Level, LevelData, Currencies, Board, Cell and Monster, from one two-column
 * data table. The drop helpers check whether the board has room, then either move an object to a
 * free meta cell or off-grid point, or turn it into a loot orb. Every random helper draws from one
 * shared System.Random. The instance methods start coroutines for delayed floating text, delayed
 * actions and fireworks, and each one stops if the scene changes during the wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BrataRen.MergeDragons;

public class Globals : Singleton<Globals> {
	public const string k_homeLevelID = "Level_Home";
	public const string k_PLACEHOLDER_REPLACE_FOR_ZERO = "{0}";

	/// <summary>
	/// Recomputed from the app config on every read, as the product of the locked-chest tier
	/// constant and its appearance multiplier, so config changes show up without reloading.
	/// </summary>
	public static float k_minDragonPowerMultiplierToDropT2ProxyChest { get { return MergeDragonsAppConfig.LOCKED_CHEST_TIER_CONST * MergeDragonsAppConfig.LOCKED_CHEST_APPEARANCE_MULTIPLIER; } }

	/// <summary>
	/// Resource name of the data table that LoadGlobalVariables reads through ExcelTextDatabase.
	/// </summary>
	private const string k_DataResourceFileName = "_Data_Globals";

	public const int k_minFreeLivingTiles							= 2;
	public const int k_minFreeLivingTilesToInitiateHarvests			= 3;
	public const int k_minFreeLivingTilesForBeingToCreateObjects	= 5;

	public const float k_chanceOfTier2HomeEggProxyChest				= 0.2f;

/// <summary>
/// The fields from here to the pick-and-choose chances are not set until LoadGlobalVariables runs,
/// so they hold their default values (0 or false) before Init.
/// </summary>
public static float k_chanceToGetFreeItemOnLevelRecomplete;

public static bool DropBonusPoints_InHomeLevels;
public static bool DropBonusPoints_InAwayLevels;
public static int DropBonusPoints_MinStars;
	
public static float k_rareEggChance;

public static float k_pickAndChoose_EliteNestChance;
public static float k_pickAndChoose_ExaltedNestChance;

public static float k_pickAndChoose_BasicEggIsFreeChance;
public static float k_pickAndChoose_BasicEggIsFreeChance_VictoryChest;
public static float k_pickAndChoose_ChanceOfBasicEggIfNotFree;

	public static string k_defaultDialogTextColorRed	= "[63020B]";
	public static string k_LEVEL_EGG					= "LEVEL_EGG";

    public static string k_DEFAULT_EGG					= "Dragon_Crimson_0";

    /// <summary>
    /// Resources path of the material that the HSV_BLACK_Material property loads on first use.
    /// </summary>
    private static string k_HSV_BLACK_MaterialName      = "Resource_Material_HSV_0-0-0";
    private static Material s_HSV_BLACK_Material		= null;

    /// <summary>
    /// Loaded lazily and cached. If Resources.Load finds nothing, the field stays null and the load
    /// is tried again on the next read.
    /// </summary>
    public static Material HSV_BLACK_Material
    {
        get
        {
            if (s_HSV_BLACK_Material == null)
            {
                s_HSV_BLACK_Material = Resources.Load(k_HSV_BLACK_MaterialName, typeof(Material)) as Material;
            }
            return s_HSV_BLACK_Material;
        }
    }

	/// <summary>
	/// Maximum amount per currency, filled once in LoadGlobalVariables. Each call adds its keys
	/// with Add, so a second load would add the same keys again.
	/// </summary>
	public static UberDictionary<CurrencyID, int> CurrencyBaseStorageAmounts = new UberDictionary<CurrencyID, int>("CurrencyBaseStorageAmounts", "Globals.cs");
	
    public const float k_FloatPrecision					= 0.00000001f;
    /// <summary>
    /// Pi / 180 and its inverse, for converting between degrees and radians.
    /// </summary>
    public const float k_DegreesToRadians				= 0.017453292f;
    public const float k_RadiansToDegrees				= 57.29578f;

    /// <summary>
    /// Any stack frame whose text contains one of these fragments is skipped by GetStackTrace, so
    /// reported traces begin at the code that called into these helpers.
    /// </summary>
    private static string[] IgnoreStackTrace = new string[]
    {
        "Globals.",
        "GuiManager."
    };

    /// <summary>
    /// Used by WideLevelBoundsCheck to spot far-out positions of objects that may legally drop out
    /// of the level bounds.
    /// </summary>
    public static RangeF	k_CRAZY_FLOAT_POSITION_CHECK_RANGE				= new RangeF(-9999f, 9999f);

    /// <summary>
    /// Shared by Random, RandomFloat, RandomInt and the other helpers. Casting DateTime.Now.Ticks
    /// from long to int keeps only the low 32 bits, so the seed changes on every run.
    /// </summary>
    private static System.Random	s_randomNumberGenerator					= new System.Random((int)System.DateTime.Now.Ticks);

	/// <summary>
	/// Entry point for loading the tuning data. It needs to run before any of the statics set in
	/// LoadGlobalVariables are used.
	/// </summary>
	public static void Init()
	{
		LoadGlobalVariables();
	}

	/// <summary>
	/// Reads the Variable/Value columns into a dictionary keyed by row label. Each entry is cast to
	/// int, float, bool, string, RangeF or RangeI using ExcelCell's conversions. The keys are fixed
	/// labels, so renaming a row in the data file breaks the lookup here.
	/// </summary>
	private static void LoadGlobalVariables()
	{
		ExcelTextDatabase db				= new ExcelTextDatabase(k_DataResourceFileName);
		UberDictionary<string, ExcelCell> d;

		d									= db.GetTwoColumnDictionary("Variable", "Value");
		CurrencyBaseStorageAmounts.Add(CurrencyID.Emblems,		(int)d["Base Coin Storage"]);
		CurrencyBaseStorageAmounts.Add(CurrencyID.Stone,		(int)d["Base Stone Storage"]);
		CurrencyBaseStorageAmounts.Add(CurrencyID.Premium,		(int)d["Base Premium Storage"]);
		CurrencyBaseStorageAmounts.Add(CurrencyID.Energy,		(int)d["Base Energy Storage"]);
		CurrencyBaseStorageAmounts.Add(CurrencyID.Life,			(int)d["Base Life Storage"]);
        // The three booster caps are fixed at 99 here instead of coming from the data table.
        CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Shovel, 99);
        CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Bomb, 99);
        CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Swapper, 99);

        k_chanceToGetFreeItemOnLevelRecomplete	= (float)d["Chance of Free Item on Level Recomplete"];
		Monster.s_baseNumConcurrentHarvesters	= (int)d["Max Concurrent Monsters Harvesting"];
		
		Level.s_speedBonusPointsMutliplierRange	= (RangeF)d["Speed Bonus Points Multiplier Range"];
		
		LevelData.k_goodTimeMultForDefaultBestTime	= (float)d["Multiplier of Level Good Time to get Default Best Time"];

		
		Level.s_winDeadTileRestorePointsMult	= (float)d["Dead Tile Revival Points Multiplier On Level Win"];
		Cell.k_pointMultiplierForHealingDeadTileByPullingObjectFromIt = (float)d["Dead Tile Revival Points Multiplier On Pull Object Off"];

		Board.k_tilesLeftAtWhichToAddLevelDyingVFX				= (int)d["Tiles Left At Which To Add Level Dying VFX"];

		Currencies.k_energyCostInPremium							= (int)d["Premium Cost per Energy"];
        // The table stores minutes. They are turned into seconds (for example 5 becomes 300)
        // before ChaliceTestManager works out the actual refresh duration.
        Currencies.k_energyEveryNSeconds							= ChaliceTestManager.GetChaliceRefreshDurationInSeconds((int)d["Energy Every N Minutes"] * 60);
		

DropBonusPoints_InHomeLevels = (bool)d["DropBonusPoints_InHomeLevels"];
DropBonusPoints_InAwayLevels = (bool)d["DropBonusPoints_InAwayLevels"];
DropBonusPoints_MinStars = (int)d["DropBonusPoints_MinStars"];

k_rareEggChance = (float)d["Rare Egg Chance in Level Rewards"];

k_pickAndChoose_EliteNestChance = (float)d["Pick and Choose Rewards: Elite Nest Chance"];
k_pickAndChoose_ExaltedNestChance = (float)d["Pick and Choose Rewards: Exalted Nest Chance"];

k_pickAndChoose_BasicEggIsFreeChance = (float)d["Pick and Choose Rewards: Basic Egg Free Chance"];
k_pickAndChoose_BasicEggIsFreeChance_VictoryChest = (float)d["Pick and Choose Rewards: Basic Egg Free Chance - Victory Chests"];
k_pickAndChoose_ChanceOfBasicEggIfNotFree = (float)d["Pick and Choose Rewards: Chance of Basic Egg if Not Free"];

		LevelData.k_levelProgressReward2			= (string)d["Level_Progress_Reward_2"];
		LevelData.k_levelProgressReward3			= (string)d["Level_Progress_Reward_3"];
		
		LevelData.k_baseWinsToReward1				= (int)d["Level_WinsToReward1"];
		LevelData.k_baseWinsToReward2				= (int)d["Level_WinsToReward2"];
		LevelData.k_baseWinsToReward3				= (int)d["Level_WinsToReward3"];
		LevelData.k_winRequirementIncrement			= (int)d["Level_WinsToReward_Inc"];

		LevelData.k_countRangePerNormalFreeItem      = (RangeI)d["BringHome_CountRangePerNormalFreeItem"];
		LevelData.k_chanceOfFreeEggChest			 = (float)d["BringHome_ChanceOfFreeNestChest"];
        LevelData.k_chanceOfFreeEggVaultInsteadOfChest = (float)d["BringHome_ChanceOfFreeVaultInsteadOfChest"];

		Currencies.k_lifeCostPerEachInPremium		= (int)d["Premium Cost per Life"];
		Currencies.k_lifeCostToRefill				= (int)d["Premium Cost to refill Life"];
		// Minutes converted to seconds directly, with no adjustment, unlike the energy interval
		// above.
		Currencies.k_lifeEveryNSeconds				= (int)d["Life Every N Minutes"] * 60;

		Currencies.k_Booster_Initial_Value_Shovel	= (int)d["Booster_Initial_Value_Shovel"];
		Currencies.k_Booster_Initial_Value_Bomb		= (int)d["Booster_Initial_Value_Bomb"];
		Currencies.k_Booster_Initial_Value_Swapper	= (int)d["Booster_Initial_Value_Swapper"];

		Currencies.k_PremiumCostShovel				= (int)d["Premium Cost per Shovel"];
		Currencies.k_PremiumCostBomb				= (int)d["Premium Cost per Bomb"];
		Currencies.k_PremiumCostSwapper				= (int)d["Premium Cost per Swapper"];

		Currencies.k_PremiumCostBundleShovel		= (int)d["Premium Cost per Many Shovel"];
		Currencies.k_PremiumCostBundleBomb			= (int)d["Premium Cost per Many Bomb"];
		Currencies.k_PremiumCostBundleSwapper		= (int)d["Premium Cost per Many Swapper"];

		Currencies.k_ShovelBundleSize				= (int)d["Shovel Bundle Size"];
		Currencies.k_BombBundleSize					= (int)d["Bomb Bundle Size"];
		Currencies.k_SwapperBundleSize				= (int)d["Swapper Bundle Size"];

	}

	public static Vector3 GetScreenCenter_WorldSpace()
	{
		return CameraManager.Camera.ScreenToWorldPoint(GuiManager.GetScreenCenterInScreenSpace());
	}
	
	public static Vector3 GetScreenCenter_Screenpace()
	{
		return GuiManager.GetScreenCenterInScreenSpace();
	}

	/// <summary>
	/// Returns null, not an empty array, for a null parent or a parent with no children, so callers
	/// must check for null. Only direct children are collected, in sibling order.
	/// </summary>
	public static GameObject[] GetChildren(GameObject parent)
	{
		if (parent == null)
		{
			return null;
		}

		int numChildren				= parent.transform.childCount;

		if (numChildren == 0)
		{
			return null;
		}

		GameObject[] resultingArray	= new GameObject[numChildren];
		
		for (int i=0; i<numChildren; i++)
		{
			resultingArray[i]		= parent.transform.GetChild(i).gameObject;
		}

		return resultingArray;
	}


	/// <summary>
	/// The stopwatch measures only the GC.Collect call. The timing is logged only when
	/// LogUnityMessage's debug conditions are met.
	/// </summary>
	public static void GarbageCollect()
	{
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();

		System.GC.Collect();

		Globals.LogUnityMessage("Garbage Collected. Elapsed milliseconds: " + sw.ElapsedMilliseconds);
	}

	/// <summary>
	/// Measures distance in the XY plane only, ignoring z. For example, (0,0,5) and (3,4,-2) are 5
	/// apart.
	/// </summary>
	public static float DistanceBetween(GameObject obj1, GameObject obj2)
	{
		Vector2 vecPos1		= new Vector2(obj1.transform.position.x, obj1.transform.position.y);
		Vector2 vecPos2		= new Vector2(obj2.transform.position.x, obj2.transform.position.y);
		
		return Vector2.Distance(vecPos1, vecPos2);
	}

	/// <summary>
	/// Combines the world-space bounds of active sprite and mesh renderers under obj. An inactive
	/// obj gives a unit box at the origin. No renderers logs an error and gives zero-size bounds at
	/// the origin.
	/// </summary>
	public static Bounds GetTotalBounds(GameObject obj)
	{
		if (!obj.activeSelf)
		{
			return new Bounds(Vector3.zero, Vector3.one);
		}

		SpriteRenderer[] sRenders	= obj.GetComponentsInChildren<SpriteRenderer>();
		MeshRenderer[] meshRenders	= obj.GetComponentsInChildren<MeshRenderer>();

		if (sRenders.Length == 0 && meshRenders.Length == 0)
		{
			GuiManager.ErrorMessage("Trying to get the bounds of something with no sprite or mesh renderers: " + obj.name);
			return new Bounds();
		}

		// The first sprite renderer is the seed when any exist. Otherwise mesh renderer 0 is the
		// seed, which is why the mesh loop below starts at 1 in that case and at 0 otherwise.
		Bounds totalBounds			= (sRenders.Length > 0) ? sRenders[0].bounds : meshRenders[0].bounds;

		if (sRenders.Length > 0)
		{
			for (int i=1; i<sRenders.Length; i++)
			{
				totalBounds.Encapsulate(sRenders[i].bounds);
			}
		}

		int start				= (sRenders.Length > 0) ? 0 : 1;

		if (meshRenders.Length > 0)
		{
			for (int i=start; i<meshRenders.Length; i++)
			{
				totalBounds.Encapsulate(meshRenders[i].bounds);
			}
		}

		return totalBounds;
	}

	/// <summary>
	/// Same pattern as GetTotalBounds, using 2D box and circle colliders. Box collider 0 is the
	/// seed when there are any; otherwise circle collider 0 is, and the circle loop starts at 1.
	/// </summary>
	public static Bounds GetTotalColliderBounds(GameObject obj)
	{
		if (!obj.activeSelf)
		{
			return new Bounds(Vector3.zero, Vector3.one);
		}

		BoxCollider2D[] sBoxColliders		= obj.GetComponentsInChildren<BoxCollider2D>();
		CircleCollider2D[] sCircleColliders	= obj.GetComponentsInChildren<CircleCollider2D>();

		if (sBoxColliders.Length == 0 && sCircleColliders.Length == 0)
		{
			GuiManager.ErrorMessage("Trying to get the bounds of something with no sprite or mesh renderers: " + obj.name);
			return new Bounds();
		}

		Bounds totalBounds			= (sBoxColliders.Length > 0) ? sBoxColliders[0].bounds : sCircleColliders[0].bounds;
		
		if (sBoxColliders.Length > 0)
		{
			for (int i=1; i<sBoxColliders.Length; i++)
			{
				totalBounds.Encapsulate(sBoxColliders[i].bounds);
			}
		}
		
		int start					= (sBoxColliders.Length > 0) ? 0 : 1;
		
		if (sCircleColliders.Length > 0)
		{
			for (int i=start; i<sCircleColliders.Length; i++)
			{
				totalBounds.Encapsulate(sCircleColliders[i].bounds);
			}
		}
		
		return totalBounds;
	}

	/// <summary>
	/// Affects only SpriteRenderers on active objects under obj, since inactive children are not
	/// collected. The enabled flag is only written when it differs from the target.
	/// </summary>
	public static void SetVisibility(GameObject obj, VisibilityID visibility)
	{
		bool enabled				= (visibility == VisibilityID.Visible);
		SpriteRenderer[] renderers	= obj.GetComponentsInChildren<SpriteRenderer>();

		for (int i=0; i<renderers.Length; i++)
		{
			if (renderers[i].enabled != enabled)
			{
				renderers[i].enabled	= enabled;
			}
		}
	}

	/// <summary>
	/// Passing true includes inactive children, and the root's own Transform is in the list too, so
	/// obj itself is relayered.
	/// </summary>
	public static void SetLayerOnAll(GameObject obj, int layer)
	{
		foreach(Transform t in obj.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Moves every sprite under root, including inactive ones, to the named sorting layer and
	/// optionally remaps sorting orders. RemapTo1AsMinimum shifts all orders so the lowest becomes
	/// 1: a minimum of -3 gives an offset of 4, so -3 becomes 1 and 2 becomes 6. When the minimum
	/// is already at least 1, or there are no sprites, nothing shifts.
	/// </summary>
	public static void SetSortingLayerOnAll(GameObject root, string sortingLayerName, SortOrderTransferTypeID sortOrderRemapType)
	{
		SpriteRenderer[] spriteRenderers = root.GetComponentsInChildren<SpriteRenderer>(true);

		SpriteRenderer sprite;

		int minOrderInOldSortingLayer = int.MaxValue;
		int remapOffset = 0;
		
		if (sortOrderRemapType == SortOrderTransferTypeID.RemapTo1AsMinimum)
		{
			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].sortingOrder < minOrderInOldSortingLayer)
				{
					minOrderInOldSortingLayer = spriteRenderers[i].sortingOrder;
				}
			}
			
			if (minOrderInOldSortingLayer < 1)
			{
				remapOffset = 1 - minOrderInOldSortingLayer;
			}
		}

		for(int i = 0; i < spriteRenderers.Length; i++)
		{
			sprite = spriteRenderers[i];
			
			sprite.sortingLayerName = sortingLayerName;
			
			// CollapseToZ turns sorting order into depth. The order is read before being set to 0,
			// then half of it is subtracted from z: order 4 moves the sprite 2 units toward the
			// camera's lower z.
			if (sortOrderRemapType == SortOrderTransferTypeID.CollapseToZ)
			{
				float sortingOrder = sprite.sortingOrder;
				
				sortingOrder *= 0.5f;
				
				sprite.sortingOrder = 0;
				
				Vector3 position = sprite.gameObject.transform.position;
				
				sprite.gameObject.transform.position = new Vector3(position.x, position.y, position.z - sortingOrder);
			}
			else if (sortOrderRemapType == SortOrderTransferTypeID.RemapTo1AsMinimum)
			{
				spriteRenderers[i].sortingOrder += remapOffset;
			}
			
		}
	}

	/// <summary>
	/// Swaps the material on every sprite under replaceOn and returns what the first sprite had
	/// before, or null when there are no sprites. Reading or writing Unity's .material creates a
	/// per-renderer instance, while .sharedMaterial works on the shared asset, so the two
	/// MaterialTypeID flags decide which one is touched.
	/// </summary>
	public static Material SetMaterialOnAll(GameObject replaceOn, Material targetMaterial, MaterialTypeID materialTypeToReturn, MaterialTypeID materialTypeToSet)
	{
		SpriteRenderer[] spriteRenderers	= replaceOn.GetComponentsInChildren<SpriteRenderer>(true);
		Material renderersPreviousMaterial	= null;
		
		foreach(SpriteRenderer sprite in spriteRenderers)
		{
			if (renderersPreviousMaterial == null)
			{
				renderersPreviousMaterial = (materialTypeToReturn == MaterialTypeID.InstancedMaterial) ? sprite.material : sprite.sharedMaterial;
			}
			
			if (materialTypeToSet == MaterialTypeID.InstancedMaterial)
			{
				sprite.material = targetMaterial;
			}
			else
			{
				sprite.sharedMaterial = targetMaterial;
			}
		}
		
		return renderersPreviousMaterial;
	}


	public static Vector3 Vec3(Vector2 vector)
	{
		return new Vector3(vector.x, vector.y, 0);
	}

	public static Vector2 Vec2(Vector3 vector)
	{
		return new Vector2(vector.x, vector.y);
	}


	/// <summary>
	/// Callers must use the returned object, because it may be a new loot orb that replaces obj.
	/// </summary>
	public static DrawnObject SwoopDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame)
	{
		return Globals.MoveDropToFreeMetaCell_OrShoveIntoOrb(obj, wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID.Swoop);
	}
	
	/// <summary>
	/// Particles are created 0.5 units lower in z than the result object, which is the orb if one
	/// replaced obj. With parentParticles they go under the result object's parent so they move
	/// with it.
	/// </summary>
	public static DrawnObject JumpDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame, GameObject particlesPrefab, bool parentParticles, bool shakeCameraVerticalImpact)
	{
		DrawnObject resultObj		= Globals.MoveDropToFreeMetaCell_OrShoveIntoOrb(obj, wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID.Jump);

		if (particlesPrefab != null)
		{
			GameObject particles	= Globals.CreateFromPrefabAt(particlesPrefab, new Vector3(resultObj.transform.position.x, resultObj.transform.position.y, resultObj.transform.position.z - 0.5f));
			
			if (parentParticles)
			{
				particles.transform.parent = resultObj.transform.parent;
			}
		}

		if (shakeCameraVerticalImpact)
		{
			Tween.ShakeCamera_VerticalImpact();
		}

		return resultObj;
	}

	
	/// <summary>
	/// When the board has no room for obj's definition, obj is wrapped in a loot orb, the orb is
	/// placed instead, and obj is destroyed. An object created this frame first runs
	/// MainInitialization before LootOrb.CreateFromInstance reads it, and is then destroyed at once
	/// rather than through the normal destroy path.
	/// </summary>
	private static DrawnObject MoveDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID moveType)
	{
		if (Singleton<Board>.Instance.BoardTooFullFor(obj.Definition))
		{
			if (wasObjectCreatedThisFrame)
			{
				obj.MainInitialization();
			}
			
			DrawnObject orb			= LootOrb.CreateFromInstance(obj);
			
			MoveDropToFreeMetaCell(orb, moveType);
			
			if (wasObjectCreatedThisFrame)
			{
				obj.DestroyDrawnObject_Immediate();
			}
			else
			{
				obj.DestroyDrawnObject();
			}
			
			return orb;
		}
		else
		{
			MoveDropToFreeMetaCell(obj, moveType);
		}
		
		return obj;
	}

	public static void SwoopDropToFreeMetaCell(DrawnObject obj)
	{
		Globals.MoveDropToFreeMetaCell(obj, ObjectPlacementMoveTypeID.Swoop);
	}

	public static void JumpDropToFreeMetaCell(DrawnObject obj)
	{
		Globals.MoveDropToFreeMetaCell(obj, ObjectPlacementMoveTypeID.Jump);
	}
	
	/// <summary>
	/// Objects flagged KeepAtBirthPoint are left untouched. Cell-placed objects search outward with
	/// no radius limit (-1) for the nearest empty meta cell of the object's tile size that is not a
	/// dead cell. Off-grid objects get the nearest empty world point instead.
	/// </summary>
	public static void MoveDropToFreeMetaCell(DrawnObject obj, ObjectPlacementMoveTypeID moveType, bool allowStickyCells=true)
	{
		if (obj.Definition.KeepAtBirthPoint)
		{
			return;
		}

		MetaCell freeCell						= null;

		Vector2 desiredDropPoint				= obj.Position2D;
		
		if (obj.RequiresCellPlacement)
		{
			freeCell							= Singleton<Board>.Instance.GetEmptyMetaCellNear(obj.Position2D,
																								1,
																								1,
																								allowOverlapOfCenter:true,
																								maxSearchCellRadius:-1,
																								metaWidth:obj.Definition.WidthInTiles,
																								metaHeight:obj.Definition.HeightInTiles,
																								searchType:CellProximitySearchTypeID.PreferCloser,
																								adjacencyPreference:CellAdjacencySearchTypeID.AllowAll,
																								allowDeadCells:false,
																								allowStickyCells:allowStickyCells);

			// A null result here means the search found nothing even though callers checked board
			// fullness first. The object is left where it is.
			if (freeCell == null)
			{
				GuiManager.ErrorMessage("Globals::SwoopDropToFreeCell failed to find a free cell, but Board.BoardTooFull returned false and thus said there were some : (.");
				return;
			}

			// The object takes the cell first. A swoop then animates toward the cell it now holds,
			// while a jump snaps straight to the cell's center.
			obj.OccupyMetaCell(freeCell);

			if (moveType == ObjectPlacementMoveTypeID.Swoop)
			{
				obj.TrySwitchToSwooping();
			}
			else
			{
				obj.SetRootPosition(freeCell.Center);
			}
		}
		else
		{
			desiredDropPoint					= Singleton<Board>.Instance.GetEmptyWorldPointNear(obj.Position2D, -1, CellProximitySearchTypeID.PreferCloser, false);
			
			if (moveType == ObjectPlacementMoveTypeID.Swoop)
			{
				obj.SwoopOffGridTo(desiredDropPoint.x, desiredDropPoint.y);
			}
			else
			{
				obj.SetRootPosition(desiredDropPoint.x, desiredDropPoint.y);
			}
		}
	}

	/// <summary>
	/// Moves the object to startingPosition first so the swoop visibly starts there, then sends it
	/// to target: by taking the cell for cell-placed objects, or by an off-grid swoop to target's
	/// X/Y otherwise.
	/// </summary>
	public static void SwoopDropToMetaCell(DrawnObject obj, MetaCell target, Vector2 startingPosition)
	{
		if (obj.Definition.KeepAtBirthPoint)
		{
			return;
		}

		obj.SetRootPosition(startingPosition.x, startingPosition.y);

		if (obj.Definition.RequiresCellPlacement)
		{
			obj.OccupyMetaCell(target);
			obj.TrySwitchToSwooping();
		}
		else
		{
			obj.SwoopOffGridTo(target.X, target.Y);
		}
	}

	/// <summary>
	/// Works only for off-grid objects. The random offset is a float in [-cellRadius, cellRadius)
	/// on each grid axis. For example, radius 2 from grid (5,5) lands somewhere in [3,7) x [3,7)
	/// before being mapped back to world space.
	/// </summary>
	public static void SwoopOffGridObjectToLocationInCellRadius(DrawnObject obj, int cellRadius, Vector2 startingPosition)
	{
		if (obj.Definition.KeepAtBirthPoint)
		{
			return;
		}

		if (obj.Definition.RequiresCellPlacement)
		{
			GuiManager.ErrorMessage("Trying to call SwoopOffGridObjectToMetaCellInRadius() on a non-off-grid object: " + obj.name);
			return;
		}

		Vector2 startingGridPosition	= Board.MapWorldToGrid(startingPosition);
		
		float endingX					= startingGridPosition.x + Globals.Random(-cellRadius, cellRadius);
		float endingY					= startingGridPosition.y + Globals.Random(-cellRadius, cellRadius);
		
		Vector2 endLocation				= Board.MapGridToWorld(new Vector2(endingX, endingY));
		
		obj.SwoopOffGridTo(endLocation.x, endLocation.y);
	}

	
	/// <summary>
	/// The particles take the widget's layer so the same camera that draws the UI renders them.
	/// They sit at the parent's origin, and Component_RenderQueueModifier is set up from the widget
	/// to control draw order against it.
	/// </summary>
	public static GameObject CreateParticlesOverUI(string particlesPrefabName, UIWidget uiToCreateParticlesOver, GameObject parentParticlesTo)
	{
		GameObject UIParticles			= Globals.CreateFromPrefab(particlesPrefabName);
		Globals.SetLayerOnAll(UIParticles, uiToCreateParticlesOver.gameObject.layer);
		
		UIParticles.transform.parent	= parentParticlesTo.transform;
		UIParticles.transform.localPosition = Vector3.zero;
		
		Component_RenderQueueModifier rq = UIParticles.AddComponent<Component_RenderQueueModifier>();
		rq.Init(uiToCreateParticlesOver);
		
		return UIParticles;
	}



	
	public static GameObject CreateNewRoot()
	{
		return CreateFromPrefab("Root");
	}

	/// <summary>
	/// Spawns particles at the world position GuiManager computes for the UI object, and attaches
	/// Component_FollowUITarget so they keep tracking that UI object afterwards.
	/// </summary>
	public static GameObject CreateUIParticles(string particlePrefabName, GameObject uiToAttachTo)
	{
		Vector3 location				= GuiManager.GetUIParticleWorldSpacePositionOfGUI(uiToAttachTo);
		GameObject particles			= Globals.CreateFromPrefabAt(particlePrefabName, location);

		Component_FollowUITarget follow	= particles.AddComponent<Component_FollowUITarget>();
		follow.Init(particles, uiToAttachTo);
		
		return particles;
	}

	/// <summary>
	/// Destroys the whole GameObject holding each ParticleSystem, inactive ones included, not just
	/// the component. Unity's Destroy takes effect at the end of the frame.
	/// </summary>
	public static void RemoveAllParticleSystemsFrom(GameObject obj)
	{
		ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>(true);
		
		foreach(ParticleSystem ps in systems)
		{
			GameObject.Destroy(ps.gameObject);
		}
	}
	
	public static void RemoveShadows(DrawnObject obj)
	{
		ShadowCompanion[] shadows	= obj.Root.GetComponentsInChildren<ShadowCompanion>(true);
		
		for (int i=0; i<shadows.Length; i++)
		{
			shadows[i].TurnOffShadow();
		}
	}

	/// <summary>
	/// Looks the prefab up by name in PrefabDB. A missing prefab ends in the null error path of
	/// CreateFromGameObject.
	/// </summary>
	public static GameObject CreateFromPrefab(string prefabName)
	{
		GameObject prefab			= PrefabDB.GetPrefab(prefabName);
		return Globals.CreateFromGameObject(prefab);
	}

	/// <summary>
	/// Instantiates at the world origin but keeps the prefab's own rotation.
	/// </summary>
	public static GameObject CreateFromGameObject(GameObject go)
	{
		if (go == null)
		{
			GuiManager.ErrorMessage("Trying to create from a prefab that is null! Oh Noes! (Yes, you are passing in NULL to a Globals::Create call)");
			return null;
		}

		return (GameObject)GameObject.Instantiate(go, Vector3.zero, go.transform.rotation);
	}
	
	public static GameObject CreateFromPrefabAt(GameObject prefab, Vector3 position)
	{		
		if (prefab == null)
		{
			GuiManager.ErrorMessage("Trying to create from a prefab that is null! Oh Noes! (Yes, you are passing in NULL to a Globals::Create call)");
			return null;
		}
		
		return (GameObject)GameObject.Instantiate(prefab, position, prefab.transform.rotation);
	}
	
	/// <summary>
	/// Creates at the origin and then moves to position. A null return from CreateFromPrefab is not
	/// checked before transform is used.
	/// </summary>
	public static GameObject CreateFromPrefabAt(string prefabName, Vector3 position)
	{
		GameObject go				= Globals.CreateFromPrefab(prefabName);
		go.transform.position		= position;
		return go;
	}

	/// <summary>
	/// An empty name gives null without touching LootTable. Any other name is looked up and created
	/// on demand.
	/// </summary>
	public static LootTable TryGetLoot(string lootName)
	{
		if (lootName == string.Empty)
		{
			return null;
		}
		
		return LootTable.GetLoot_CreateIfNecessary(lootName);
	}

	/// <summary>
	/// A zero-direction 2D raycast acts as a point query at the clicked world spot. When a
	/// DrawnObject whose Root has a parent is hit, the hierarchy is searched for the DrawnObject
	/// whose Root is top-level. If nothing is hit inside a level or home, the board cell under the
	/// point supplies its occupant instead.
	/// </summary>
	public static DrawnObject GetObjectUnderScreenPoint(int screenX, int screenY)
	{
		Vector3 click							= new Vector3((float)screenX, (float)screenY, 0);
		Vector3 worldClick						= CameraManager.Camera.ScreenToWorldPoint(click);
		 
		RaycastHit2D hit							= Physics2D.Raycast(new Vector2(worldClick.x, worldClick.y), Vector2.zero);
		// will hit everything
		
		if (hit)
		{
			// found it
			if (DEBUG.PrintClickedObjects)
			{
				GuiManager.Message("Object clicked: " + hit.collider.gameObject.name);
			}
			
			DrawnObject obj					= (DrawnObject)hit.collider.gameObject.GetComponent(typeof(DrawnObject));
			
			if (obj == null)
			{
				return null;
			}
			
			// In the case of multiple bounding boxes for a single drawn object, find the one that has no parent.
			if (obj.Root.transform.parent != null)
			{
				DrawnObject[] objects			= obj.transform.root.GetComponentsInChildren<DrawnObject>();
				
				foreach(DrawnObject child in objects)
				{
					if (child.Root.transform.parent == null)
					{
						return child;
					}
				}
			}
			
			return obj;
		}
		else
		{
			if (Game.InLevelOrHome)
			{
				Cell cell				= Singleton<Board>.Instance.GetCell(worldClick.x, worldClick.y);

				if (cell != null)
				{
					return cell.Occupant;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Same point query as GetObjectUnderScreenPoint, but returns the raw GameObject of the hit
	/// collider, and returns null when there is no camera.
	/// </summary>
	public static GameObject GetGameObjectUnderScreenPoint(int screenX, int screenY)
	{
		if (CameraManager.Camera == null)
		{
			return null;
		}

		Vector3 click						= new Vector3((float)screenX, (float)screenY, 0);
		Vector3 worldClick					= CameraManager.Camera.ScreenToWorldPoint(click);
		
		RaycastHit2D hit					= Physics2D.Raycast(new Vector2(worldClick.x, worldClick.y), Vector2.zero);
		// will hit everything
		
		if (hit)
		{
			// found it
			return hit.collider.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Collects a DrawnObject for every collider at the point, skipping colliders without one. It
	/// returns an empty list, never null, when nothing is there.
	/// </summary>
	public static List<DrawnObject> GetObjectsUnderWorldPoint(float worldX, float worldY)
	{
		Vector2 worldClick						= new Vector2(worldX, worldY);

		RaycastHit2D[] hits						= Physics2D.RaycastAll(worldClick, Vector2.zero);
		// will hit everything
	
		List<DrawnObject> objects				= new List<DrawnObject>();

        foreach (RaycastHit2D hit in hits)
        {
            DrawnObject obj						= hit.collider.gameObject.GetComponent(typeof(DrawnObject)) as DrawnObject;

			if (obj != null)
			{
				objects.Add(obj);
			}
        }

		return objects;
	}

	/// <summary>
	/// Renderer bounds are in world space, so the current localScale is multiplied by target /
	/// largest side. For example, bounds 4x2 with target 1 gives a factor of 0.25, and localScale
	/// (2,2,1) becomes (0.5,0.5,1). z is unchanged, and zero-size bounds reset the scale to one.
	/// </summary>
	public static void SetLocalScaleToXOnLargestSide(GameObject obj, float largestSideTargetSize)
	{
		Renderer rend							= obj.GetComponent<Renderer>();
		
		if (rend.bounds.size.x == 0 || rend.bounds.size.y == 0)
		{
			obj.transform.localScale			= Vector3.one;
		}
		else
		{
			float largestDimension				= (rend.bounds.size.x > rend.bounds.size.y) ? rend.bounds.size.x : rend.bounds.size.y;
			
			float someScale						= largestSideTargetSize / largestDimension;
			
			Vector3 newScale					= new Vector3(obj.transform.localScale.x * someScale, obj.transform.localScale.y * someScale, obj.transform.localScale.z);
			
			newScale							= InfinityAndNaNCheck(newScale);
			
			obj.transform.localScale			= newScale;
		}
	}
	
	/// <summary>
	/// Each NaN or infinite component is replaced by 0, and the original vector is logged once.
	/// Valid vectors pass through unchanged.
	/// </summary>
	public static Vector3 InfinityAndNaNCheck(Vector3 vec)
	{
		float x			= vec.x;
		float y			= vec.y;
		float z			= vec.z;
		
		bool hasInfinityOrNaN			= false;
		
		if (float.IsNaN(x) || float.IsInfinity(x))
		{
			x = 0;
			hasInfinityOrNaN	= true;
		}
		
		if (float.IsNaN(y) || float.IsInfinity(y))
		{
			y = 0;
			hasInfinityOrNaN	= true;
		}
		
		if (float.IsNaN(z) || float.IsInfinity(z))
		{
			z = 0;
			hasInfinityOrNaN	= true;
		}
		
		if (hasInfinityOrNaN)
		{
			GuiManager.ErrorMessage("Found vector with NaN or Infinity:" + vec);
			vec				= new Vector3(x, y, z);
		}
		
		return vec;
	}

	/// <summary>
	/// Only applies inside a level or home. Objects allowed to drop far out only fail if a
	/// coordinate falls outside ±9999; other objects fail when outside the board's wide bounds. A
	/// failed position is replaced by a random internal grid joint with z = 0.
	/// </summary>
	public static Vector3 WideLevelBoundsCheck(MatchObjectDefinition definition, Vector3 vec)
	{
		if (!Game.InLevelOrHome)
		{
			return vec;
		}

		bool hadProblem						= false;

		if (definition.CanDropFarOutOfBounds)
		{
			if (	!k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.x)
				 || !k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.y)
				 || !k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.z))
			{
				UnityEngine.Debug.LogError("Fixing a position that seems crazy for " + definition.PrefabName + " with position: " + vec);
				hadProblem					= true;
			}
		}
		else if (!Singleton<Board>.Instance.InWideBounds_WorldSpace(vec))
		{
			UnityEngine.Debug.LogError("Fixing a position that is out of level bounds for " + definition.PrefabName + " with position: " + vec);
			hadProblem						= true;
		}

		if (hadProblem)
		{
			Vector2 randomPointOnGrid		= Singleton<Board>.Instance.GetRandomPointOnInternalGridJoint();
			vec = new Vector3(randomPointOnGrid.x, randomPointOnGrid.y, 0);
		}

		return vec;
	}
	
	public static Vector2 InfinityAndNaNCheck(Vector2 vec)
	{
		float x			= vec.x;
		float y			= vec.y;
		
		bool hasInfinityOrNaN			= false;
		
		if (float.IsNaN(x) || float.IsInfinity(x))
		{
			x = 0;
			hasInfinityOrNaN	= true;
		}
		
		if (float.IsNaN(y) || float.IsInfinity(y))
		{
			y = 0;
			hasInfinityOrNaN	= true;
		}
		
		if (hasInfinityOrNaN)
		{
			GuiManager.ErrorMessage("Found vector with NaN or Infinity:" + vec);
			vec				= new Vector2(x, y);
		}
		
		return vec;
	}

	/// <summary>
	/// Room is checked first so the remainder is not silently turned into a loot orb. If it is lost
	/// anyway, the loss is only logged. A matching object gets Strength and a label such as "x2.5"
	/// for a remainder of 2.5. Any other result is destroyed as an error.
	/// </summary>
	public static void HandleCurrencyRemainderCreation(Vector3 startLocation, string remainderPrefab, float remainder)
	{
		if (Singleton<Board>.Instance.BoardTooFullFor(remainderPrefab))
		{
			Globals.LogUnityMessage("Lost currency because board was too full to drop remainder! [ " + remainderPrefab + ", " + remainder + "]");
			return;
		}

		DrawnObject currencyRemainderObj = DrawnObject.CreateAtPointAndSwoopToFreeCell(remainderPrefab, new Vector2(startLocation.x, startLocation.y));
		
		if (currencyRemainderObj == null)
		{
			GuiManager.ErrorMessage("Tried to create: " + remainderPrefab + " but got null back.");
			return;
		}

		if (currencyRemainderObj.Definition.PrefabName == remainderPrefab)
		{
			currencyRemainderObj.Strength	= remainder;
			currencyRemainderObj.SetLabel("x" + remainder);
		}
		else if (currencyRemainderObj.HasCategory(CategoryID.LootOrbs))
		{
			GuiManager.ErrorMessage(remainderPrefab + " Currency collection had a remainder, but when creating a remainder object, got a loot orb when we already checked for not having enough room, and tried to skip this case from happening.");
			currencyRemainderObj.DestroyDrawnObject_Immediate(DeathReasonID.Error);
		}
		else
		{
			GuiManager.ErrorMessage(remainderPrefab + " collection had a remainder, but when creating a remainder object, got an unexpected type: " + currencyRemainderObj.Definition.PrefabName);	
			currencyRemainderObj.DestroyDrawnObject_Immediate(DeathReasonID.Error);
		}
	}

	/// <summary>
	/// Opens the device's mail client with a mailto link. The subject and body are percent-escaped
	/// with BetterEscapeURL so that spaces survive.
	/// </summary>
	public static void SendFeedbackEmail_General(string emailSubject)
	{
		string emailTo						= "feedback@support.example";
		string feedbackEmailBody			= Globals.BetterEscapeURL("Hi! I have some feedback about Merge Dragons:     ");
		string feedbackEmailSubject			= Globals.BetterEscapeURL(emailSubject);
		
		Application.OpenURL("mailto:" + emailTo + "?subject=" + feedbackEmailSubject + "&body=" + feedbackEmailBody);
	}

	public static void SendFeedbackEmail_Negative()
	{
		string emailTo						= "feedback@support.example";
		string feedbackEmailSubject			= Globals.BetterEscapeURL("Feedback for Merge Dragons");
		string feedbackEmailBody			= Globals.BetterEscapeURL("Merge Dragons could be better. I wish that...    ");
		
		Application.OpenURL("mailto:" + emailTo + "?subject=" + feedbackEmailSubject + "&body=" + feedbackEmailBody);
	}

	public static string BetterEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	/// <summary>
	/// The n0 format adds the current culture's group separators with no decimals. In en-US,
	/// 1234567 becomes "1,234,567".
	/// </summary>
	public static string FormatWithCommas(int number)
	{
		return string.Format("{0:n0}", number);
	}

	/// <summary>
	/// Only '/' counts as a separator. For example, "a/b/c.png" gives "c.png". A path ending in '/'
	/// is logged and returned unchanged.
	/// </summary>
	public static string StripPathToFilename(string filepath)
	{
		if (filepath.IndexOf('/') == -1)
		{
			return filepath;
		}

		if (filepath.LastIndexOf('/') == filepath.Length - 1)
		{
			GuiManager.ErrorMessage("Trying to use StripPathToFilename() on a string where the last character is a '/', which is awkward. I choose not to make this string a part of my reality: " + filepath);
			return filepath;
		}

		return filepath.Substring(filepath.LastIndexOf('/') + 1); 
	}

	/// <summary>
	/// Cuts at the last dot, so "c.tar.gz" gives "c.tar" and ".hidden" gives an empty string.
	/// </summary>
	public static string StripExtensionFromFilename(string filename)
	{
		if (filename.IndexOf('.') == -1)
		{
			return filename;
		}
		
		return filename.Substring(0, filename.LastIndexOf('.')); 
	}
	
	/// <summary>
	/// The path is stripped before the extension so that dots in folder names are ignored.
	/// "dir.v2/file" gives "file", whereas stripping the extension first would leave "dir".
	/// </summary>
	public static string StripPathAndFileExtension(string filepath)
	{
		string filename						= StripPathToFilename(filepath);
		return StripExtensionFromFilename(filename);
	}

	/// <summary>
	/// Works on the text, with no rounding. "3.14159" truncated to 2 gives "3.14". "5" becomes
	/// "5.0" and is then padded to "5.00". Passing 0 keeps the trailing dot, for example "3.".
	/// </summary>
	public static string TruncateFloatString(string f, int truncateToNumDecimals)
	{
		int decimalPosition			= f.LastIndexOf('.');

		if (decimalPosition < 0)
		{
			f						+= ".0";
			decimalPosition			= f.LastIndexOf('.');
		}

		int numDecimals				= f.Length - decimalPosition - 1;

		if (numDecimals == truncateToNumDecimals)
		{
			return f;
		}
		else if (truncateToNumDecimals > numDecimals)
		{
			int numZerosToAdd		= truncateToNumDecimals - numDecimals;

			for (int i=0; i<numZerosToAdd; i++)
			{
				f					+= "0";
			}

			return f;
		}

		return f.Substring(0, decimalPosition + 1 + truncateToNumDecimals);
	}

    /// <summary>
    /// Prints only in debug builds with the DEBUG log flag on, so release builds drop these
    /// messages.
    /// </summary>
    public static void LogUnityMessage(string message)
    {
        if (!Debug.isDebugBuild) { return; }

        if (!DEBUG.PrintDebugLogMessages) { return; }

		print(message);
    }

    /// <summary>
    /// Sends the exception both to the Unity console and to Crashlytics as a custom exception,
    /// keeping its type name, message and stack trace.
    /// </summary>
    public static void RecordException(System.Exception e)
    {
		Debug.LogException(e);
		Fabric.Crashlytics.Crashlytics.RecordCustomException(e.GetType().Name, e.Message, e.StackTrace);
    }

	/// <summary>
	/// Keys are set before the exception is recorded so they are attached to it. The trace comes
	/// from GetStackTrace, which trims frames from these helpers.
	/// </summary>
	public static void RecordException(string exceptionName, string message, Dictionary<string,string> keys=null)
    {
		Debug.LogError(string.Format("{0} : {1}", exceptionName, message));

		if (keys != null)
		{
			foreach(var entry in keys)
			{
				Fabric.Crashlytics.Crashlytics.SetKeyValue(entry.Key, entry.Value);
			}
		}

		Fabric.Crashlytics.Crashlytics.RecordCustomException(exceptionName, message, GetStackTrace());
    }

    public static void RecordLog(string message)
    {
        Debug.LogWarning(message);
        Fabric.Crashlytics.Crashlytics.Log(message);
    }

    public static void RecordKey(string keyName, string keyValue)
    {
        Fabric.Crashlytics.Crashlytics.SetKeyValue(keyName, keyValue);
    }

    /// <summary>
    /// Starting at the third line, the loop keeps the first line that contains no entry from
    /// IgnoreStackTrace and drops everything before it. If every line matches, the offset stays at
    /// 2.
    /// </summary>
    public static string GetStackTrace()
    {
		string stackTrace					= System.Environment.StackTrace;

		int ignoreOffset					= 2; // start offset past the first 2 lines
		string[] st							= stackTrace.Split(System.Environment.NewLine.ToCharArray());

		// loop looking for the first method that isn't from the IgnoreStackTrace list
		for (int i = ignoreOffset; i < st.Length; i++)
		{
			bool bIgnore					= false;

			foreach (string ignoreName in IgnoreStackTrace)
			{
				if (st[i].Contains(ignoreName))
				{
					bIgnore					= true;
					break;
				}
			}

			if (!bIgnore)
			{
				ignoreOffset				= i;
				break;
			}
		}

		return string.Join(System.Environment.NewLine, Enumerable.Skip(st, ignoreOffset));
    }

	/// <summary>
	/// Scales up, truncates toward zero and scales back. For example, (3.14159, 2) becomes 314.159,
	/// then 314, then 3.14, and (-1.239, 2) gives -1.23. The result is a float, so it may not print
	/// exactly.
	/// </summary>
	public static float Truncate(float f, int decimalPlaces)
	{
		int num		= (int)Mathf.Pow(10, decimalPlaces);

		f			*= num;

		int asInt	= (int)f;

		f			= asInt / (float)num;

		return f;
	}


	/// <summary>
	/// A count of zero or less returns an empty string.
	/// </summary>
	public static string GetRepeatedCharacterString(char c, int timesToRepeat)
	{
		string result					= string.Empty;

		for(int i=0; i<timesToRepeat; i++)
		{
			result						+= c;
		}

		return result;
	}

	public static bool IsEven(int num)
	{
		return (num % 2 == 0);
	}

	/// <summary>
	/// Uses != 0 because C# % keeps the sign of the dividend: -3 % 2 is -1, which still counts as
	/// odd.
	/// </summary>
	public static bool IsOdd(int num)
	{
		return (num % 2 != 0);
	}

	/// <summary>
	/// Takes the absolute value first, so -2.75 gives 0.75, not 0.25.
	/// </summary>
	public static float GetRemainder(float f)
	{
		f								= Mathf.Abs(f);
		return (f - Mathf.Floor(f));
	}

	/// <summary>
	/// Strict comparison: only values strictly inside ±k_FloatPrecision count as zero.
	/// </summary>
	public static bool IsFloatNearZero(float f)
	{
		return (f < k_FloatPrecision && f > -k_FloatPrecision);
	}

	public static bool CoinFlip()
	{
		return (Globals.Random(0f, 1f) > 0.5f);
	}
	
	public static float RandomSignFlip(float f)
	{
		if (Globals.CoinFlip())
		{
			return f;
		}

		return -f;
	}
	
	/// <summary>
	/// NextDouble is in [0,1), so the result lies in [min, max). For example, (2,5) scales a draw
	/// of 0.5 to 3.5.
	/// </summary>
	public static float Random(float min, float max)
	{
		float range						= max - min;
		return (float)s_randomNumberGenerator.NextDouble() * range + min;
	}

	public static float Random(float max)
	{
		return Random(0f, max);
	}
	
	/// <summary>
	/// Compares against a draw in [0,1) with &gt;=, so 1 always succeeds and 0.2 succeeds about one
	/// time in five.
	/// </summary>
	public static bool Chance(float chanceOfSuccess)
	{
		return (chanceOfSuccess >= Globals.RandomFloat());
	}
	
	public static float RandomFloat()
	{
		return (float)s_randomNumberGenerator.NextDouble();
	}
	
	/// <summary>
	/// Both ends are inclusive because the upper bound is stretched to max + 0.9999 before
	/// truncating. For (0,2) the float falls in [0, 2.9999), giving 0, 1 or 2. The guard clamps any
	/// result above max.
	/// </summary>
	public static int RandomInt(int min, int max)
	{				
		int toReturn				= (int)Globals.Random(min, max + 0.9999f);
		
		if (toReturn > max)
		{
			GuiManager.ErrorMessage("Error in RandomInt()");
			toReturn					= max;
		}
		
		return toReturn;
	}
	
	/// <summary>
	/// Debug variant of Random that logs its inputs and reports when the truncated result exceeds
	/// originalMax.
	/// </summary>
	public static float RandomDEBUG(float min, float max, int originalMin, int originalMax)
	{
		float range						= max - min;
		
		LogUnityMessage(string.Format("Random between: ({0},{1}). Range = {2}", min, max, range));

		double randomDouble				= s_randomNumberGenerator.NextDouble();
		float randomDouble_AsFloat		= (float)randomDouble;
		float result					= randomDouble_AsFloat * range + min;
		int roundDownToFindMax			= (int)result;
		
		if (roundDownToFindMax > originalMax)
		{
			GuiManager.ErrorMessage("Big error in Random. Result is greater than max bound.");
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns default(T) for a null or empty list. Otherwise every index from 0 to Count-1 can be
	/// chosen, via the inclusive RandomInt.
	/// </summary>
	public static T RandomElement<T>(IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}

		return list[Globals.RandomInt(0, list.Count-1)];
	}

	/// <summary>
	/// Removes the chosen element from the caller's list as well as returning it.
	/// </summary>
	public static T RemoveRandomElement<T>(List<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		
		int index						= Globals.RandomInt(0, list.Count-1);
		T element						= list[index];
		list.RemoveAt(index);
		return element;
	}

	/// <summary>
	/// Picks a key with probability proportional to its weight by walking running sums in key
	/// order. For weights {a:1, b:3}, the total is 4; a draw of 2.5 passes a (sum 1) and stops at b
	/// (sum 4). The last key is the fallback if float sums never reach the draw.
	/// </summary>
	public static T RandomElementWeighted<T>(Dictionary<T, float> weightedList)
	{
		if (weightedList == null || weightedList.Count == 0)
		{
			return default(T);
		}

		float totalWeight				= 0f;

		foreach(float w in weightedList.Values)
		{
			float val					= (float)w;
			totalWeight					+= val;
		}

		float rand						= Globals.Random(totalWeight);
		float sum						= 0f;
		T lastKey						= default(T);

		foreach(T key in weightedList.Keys)
		{
			lastKey						= key;
			sum							+= weightedList[key];

			if (sum >= rand)
			{
				return key;
			}
		}

		GuiManager.ErrorMessage("Didn't randomly pick any items in Dictionary in Globals::RandomElementWeighted(). This should be impossible.");

		return lastKey;
	}

	/// <summary>
	/// Keeps only entries with IsAMonster and picks one at random. It returns null for a null or
	/// empty list or when there are no monsters.
	/// </summary>
	public static Monster GetRandomMonsterFromList(List<DrawnObject> list)
	{
		if (list == null || list.Count == 0)
		{
			return null;
		}

		List<DrawnObject> monsters		= new List<DrawnObject>();

		foreach(DrawnObject obj in list)
		{
			if (obj.IsAMonster)
			{
				monsters.Add(obj);
			}
		}

		if (monsters.Count == 0)
		{
			return null;
		}

		return Globals.RandomElement(monsters) as Monster;
	}
	
	/// <summary>
	/// Fisher–Yates-style shuffle into a new list: each step removes a random element from a
	/// private copy, so the caller's list is left untouched.
	/// </summary>
	public static List<T> RandomizedListCopy<T>(List<T> list)
	{
		List<T> copiedList					= new List<T>(list);
		List<T> result						= new List<T>();

		while(copiedList.Count > 0)
		{
			int index						= Globals.RandomInt(0, copiedList.Count-1);
			result.Add(copiedList[index]);
			copiedList.RemoveAt(index);
		}

		return result;
	}

/// <summary>
/// Instance method because it starts a coroutine. It runs only when the headline style is
/// OverallDelta and the player is in a home area. The position is captured now, so the text can
/// still appear if the object is gone after the delay.
/// </summary>
public void Specific_ThrowDragonPowerFloatingText(DrawnObject dragonPowerOwnerToShowOver, int deltaToShow)
{
	if (dragonPowerOwnerToShowOver == null || dragonPowerOwnerToShowOver.gameObject == null || !dragonPowerOwnerToShowOver.Verify())
	{
		return;
	}

	Vector3 backupLocationToShow			= dragonPowerOwnerToShowOver.transform.position;
		
	if (DrawnObject.DragonPowerHeadlineStyle == DragonPowerHeadlineStyleID.OverallDelta && Game.InAHomeArea)
	{
		StartCoroutine(Co_Specific_ThrowDragonPowerFloatingText(dragonPowerOwnerToShowOver, deltaToShow, backupLocationToShow));
	}
}

/// <summary>
/// Waits 4 seconds for beings and 2 for everything else, then rechecks the owner. If the owner is
/// no longer valid, the captured backup position is used.
/// </summary>
public IEnumerator Co_Specific_ThrowDragonPowerFloatingText(DrawnObject dragonPowerOwnerToShowOver, int deltaToShow, Vector3 backupLocationToShow)
{
	float delayToShowResult					= dragonPowerOwnerToShowOver.IsABeing ? 4 : 2;
	yield return new WaitForSeconds(delayToShowResult);

	Vector3 locationToShow					= (dragonPowerOwnerToShowOver != null && dragonPowerOwnerToShowOver.gameObject != null && dragonPowerOwnerToShowOver.Verify()) ? dragonPowerOwnerToShowOver.transform.position : backupLocationToShow;

	// If we've changed zones, this call can be invalid
	if (Game.InAHomeArea)
	{
		FloatingText.CreateDragonPowerUpAtLocation(locationToShow, deltaToShow);
	}
}

	/// <summary>
	/// Compares year and day of year against the current UTC date from GGDate, so dateTime should
	/// be in UTC for the result to match the calendar day.
	/// </summary>
	public static bool IsToday(System.DateTime dateTime)
	{
		return ((dateTime.DayOfYear == GGDate.UtcNow().Date.DayOfYear) && (dateTime.Year == GGDate.UtcNow().Date.Year));
	}
	
	/// <summary>
	/// Counts whole days, truncated: 1 day 23 hours ago gives 1. A date in the future gives a
	/// negative or zero value.
	/// </summary>
	public static int DaysAgo(System.DateTime dateInPast)
	{
		return (int)GGDate.UtcNow().Subtract(dateInPast).Days;
	}

	public void WaitThenDo(float seconds, System.Action actionOnComplete, bool abortIfSceneChanges=true)
	{
	StartCoroutine(Co_WaitThenDo(seconds, actionOnComplete, abortIfSceneChanges));
	}
	
	/// <summary>
	/// The scene is recorded before waiting. When abortIfSceneChanges is set and the scene has
	/// changed, the action is skipped.
	/// </summary>
	IEnumerator Co_WaitThenDo(float seconds, System.Action actionOnComplete, bool abortIfSceneChanges)
	{
	SceneID originalScene				= Game.Instance.m_currentScene;
	yield return new WaitForSeconds(seconds);

	// Abort if we've changed scenes
	if (abortIfSceneChanges && originalScene != Game.Instance.m_currentScene)
	{
		yield break;
	}
	
	actionOnComplete.Invoke();
	}

    /// <summary>
    /// A non-enum T is logged and then throws. A string that does not parse is logged and gives
    /// default(T), the enum's zero value. Enum.Parse is case-sensitive here.
    /// </summary>
    public static T GetEnumValue<T>(string enumValue)
    {
        if (!typeof(T).IsEnum)
        {
            GuiManager.ErrorMessage("Globals failed to find an enum value" + enumValue + " in the enum " + typeof(T).ToString());
            throw new System.NotSupportedException("You need to use this generic with an Enum type.");
        }

        try
        {
            return (T)System.Enum.Parse(typeof(T), enumValue);
        }
        catch (System.Exception e)
        {
            GuiManager.ErrorMessage(e, "Error when trying to parse enum value from string [" + enumValue + "] with enum type [" + typeof(T).ToString() + "]");
            return default(T);
        }
    }

    /// <summary>
    /// True when obj's runtime type is T or a subclass of T. IsSubclassOf ignores interfaces, so an
    /// interface T gives false. A null obj throws on GetType.
    /// </summary>
    public static bool IsKindOf<T>(object obj)
    {
        System.Type type = obj.GetType();

        if (type.IsSubclassOf(typeof(T)) || type == typeof(T))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deterministic integer hash: the same seed always gives the same value. The int arithmetic
    /// wraps on overflow, &amp; 0x7fffffff clears the sign bit, and dividing by 2^30 and
    /// subtracting from 1 maps the result into (-1, 1].
    /// </summary>
    public static float IntegerNoise(int seed)
    {
		seed							= (seed >> 13) ^ seed;
		int baseValue					= (seed * (seed * seed * 60493 + 19990303) + 1376312589) & 0x7fffffff;
		
		return 1.0f - ((float)baseValue/1073741824.0f);
    }
	
	/// <summary>
	/// Smooth 1D noise: blends the hashed values at floor(seed) and floor(seed)+1 with a quintic
	/// weight. For seed 3.25, it blends IntegerNoise(3) and IntegerNoise(4) with weight
	/// SCurve_Quintic(0.25) = 0.103515625.
	/// </summary>
	public static float CoherentNoise(float seed)
	{		
		int baseValue					= (int)System.Math.Floor(seed);
		
		float value0					= Globals.IntegerNoise(baseValue);
		float value1					= Globals.IntegerNoise(baseValue+1);
		
		float fractionalValue			= (seed - (float)System.Math.Floor(seed));
		
		float result					= Globals.Lerp(value0, value1, Globals.SCurve_Quintic(fractionalValue));
		return result;
	}

	public static float Lerp(float a, float b, float weight)
	{
		return (a * (1f - weight)) + (b * weight);
	}

	public static double LerpDouble(double a, double b, double weight)
	{
		return (a * (1.0 - weight)) + (b * weight);
	}
	
    /// <summary>
    /// 3x² − 2x³ maps 0 to 0, 0.5 to 0.5 and 1 to 1, with zero slope at both ends.
    /// </summary>
    public static float SCurve_Cubic(float x)
    {
        return (-2*(x*x*x))+(3*(x*x));
    }

    /// <summary>
    /// 6x⁵ − 15x⁴ + 10x³ also has zero second derivative at 0 and 1, which gives CoherentNoise
    /// smoother joins between integer points than the cubic.
    /// </summary>
    public static float SCurve_Quintic(float x)
    {
        return (6*(x*x*x*x*x))-(15*(x*x*x*x))+(10*(x*x*x));
    }



	/// <summary>
	/// The first firework is centered horizontally on screen at the top edge of the screen's world
	/// rect.
	/// </summary>
	public void PlayFireworks(int amount)
	{
		Vector2 worldPosition					= GuiManager.GetScreenCenterInWorldSpace();
		worldPosition							= new Vector2(worldPosition.x, GuiManager.GetWorldSpaceRectOfScreenByRatio(0f,0f,1f,1f).yMax);
		StartCoroutine(Co_PlayFireworksAt(amount, worldPosition));
	}
	
	public void PlayFireworksAt(int amount, Vector2 worldPosition)
	{
		StartCoroutine(Co_PlayFireworksAt(amount, worldPosition));
	}
	
	
	/// <summary>
	/// The first firework plays at worldPosition straight away. Each later one follows a random
	/// delay and is scattered around the screen. An amount of 1 or less plays just one, and a scene
	/// change stops the rest.
	/// </summary>
	IEnumerator Co_PlayFireworksAt(int amount, Vector2 worldPosition)
	{
		SceneID originalScene					= Game.Instance.m_currentScene;

		PlaySingleFireworkAt(false, worldPosition);

		for (int i=1; i<amount; i++)
		{
			yield return new WaitForSeconds(Globals.Random(k_chanceOfTier2HomeEggProxyChest, 0.4f));

			if (originalScene != Game.Instance.m_currentScene)
			{
				yield break;
			}

			PlaySingleFireworkAt(true, worldPosition);
		}
	}

	/// <summary>
	/// Scattered fireworks take a random point inside the rect GuiManager returns for ratios (0.1,
	/// 0.5)–(0.9, 1). All fireworks sit at z = -5, and each one triggers a randomly chosen sound
	/// from the fireworks bundle.
	/// </summary>
	void PlaySingleFireworkAt(bool scatterAroundScreen, Vector2 worldPosition)
	{
		GameObject fireworks = CreateFromPrefab("FireworksFX");
		
		if (scatterAroundScreen)
		{
			Rect screenRect			= GuiManager.GetWorldSpaceRectOfScreenByRatio(0.1f, 0.5f, 0.9f, 1f);
			float x					= Random(screenRect.xMin, screenRect.xMax);
			float y					= Random(screenRect.yMin, screenRect.yMax);
			fireworks.transform.position = new Vector3(x, y, -5f);
		}
		else
		{
			fireworks.transform.position = new Vector3(worldPosition.x, worldPosition.y, -5f);
		}

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_EzraAppear_Fireworks, BundlePlayTypeID.Random);
	}
}
