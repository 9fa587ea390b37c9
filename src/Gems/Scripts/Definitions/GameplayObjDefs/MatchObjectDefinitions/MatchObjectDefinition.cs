using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The definition of one kind of object of the game (by prefab name), read from the object data table.
/// Optional columns may be left out of the table; they read as empty.
/// </summary>
public class MatchObjectDefinition
{
	private const string k_DataResourceFileName = "_Data_Objects";
	private const int k_rowsToLoadPerFrame = 200;

	public static UberDictionary<string, MatchObjectDefinition> Definitions = new UberDictionary<string, MatchObjectDefinition>( "Definitions", "MatchObjectDefinition.cs" );
	public static List<string> TapArrow_EverTappedList = new List<string>();

	private static ExcelTextDatabase s_db;
	private static int s_currentLoadRow;

	// IDENTITY
	public string PrefabName;
	public MatchObjectDefinitionTypeID Type;
	public List<CategoryID> Categories = new List<CategoryID>();
	public Rarity Rarity;
	public int ItemLevel;
	public int VisibleLevel;
	public int CollectionBookSortOrder;
	public DiscoveryItemStateID m_discoveryState = DiscoveryItemStateID.Undiscovered;
	public bool EverTapped { get; set; }

	// TEXT (localization keys in the data)
	private string m_nameLocID;
	private string m_namePluralLocID;
	private string m_descriptionLocID;
	private string m_actionLocID;
	private string m_infoHeadlineLocID;
	public string Text2;
	public string OnCreatedDialogID;

	// CHAIN
	public string ChainLocID;
	public int ChainPosition;
	public DiscoveryChain ChainObj;
	public MatchRecipe MatchRecipe;

	// SIZE AND PLACEMENT
	public int WidthInTiles = 1;
	public int HeightInTiles = 1;
	public bool RequiresCellPlacement;
	public bool Draggable;
	public bool CanDropFarOutOfBounds;
	public bool KeepAtBirthPoint;
	public float ZPush;
	public bool IsFog;

	// BEHAVIOUR
	public bool Matchable;
	public bool CanSpawnDirectly;
	public int DragonPower;
	public int CreationScore;
	public bool UsesDynamicStrength;
	private int m_strength;
	public CurrencyID CurrencyTypeStored;
	public RangeI NumTaps = new RangeI( 0, 0 );
	public bool InfiniteTaps;
	public bool ShowTapArrowBeforeFirstTap;
	public OnTapBehaviorDefinition TapBehavior;
	public bool SpawnsObjects;
	public SpawnBehaviorDefinition SpawnDefinition;
	public bool SpawnAtSpawnersRoot;
	public bool DiesAfterTimeout;
	public RangeF LifetimeRange;
	public bool HarvestIsExhaustible;
	public int HarvestCharges;
	public float StartingHP;
	public bool Shoots;
	public bool Stealable;
	public bool EnemyBreakable;
	public bool DragonBreakable;
	public bool ImmuneToDeathComponent;
	public bool InstaDeathOnDie;
	public bool IsDecayObject;
	public bool TrackCreationInHomeLevels;
	public float FloatRegister2;
	public float FloatRegister3;
	public int TimedUnlockSeconds;
	public MethodInfo Event_CreatedFunction;
	public MethodInfo Event_DestroyedFunction;
	public MethodInfo Event_AdjacentTileRestored;

	// ECONOMY
	private bool m_sellable;
	private bool m_sellableInEvents;
	private int m_sellValue;
	private int m_sellValueInEvents;
	public bool ConfirmSell;
	public CategoryID PreventSellIfLastInThisCategory = CategoryID.NONE;
	public bool DisallowAsPrefabLoot;
	private float m_dupeChance;
	private float m_dupeChanceInEvents;
	private int m_dupeCostGems;
	private int m_dupeCostGemsInEvents;
	public int TakeHomeCost;
	public bool ForceIntoTakeHomeList;

	// EGGS
	public string LEVEL_EGG_HomeProxy;
	public string LEVEL_EGG_HomeProxy_Tier2;
	public int LEVEL_EGG_Proxy_MinDragonPower;

	// REFERENCES RESOLVED ON USE
	private PrefabRef m_prefabRef;
	private PrefabRef m_winProxyRef;
	private LootTableRef m_harvestLootRef;
	private LootTableRef m_chainBonusLootRef;
	private LootTableRef m_transformOnLevelWinLootRef;
	private AudioClipRef m_uniqueAppearSoundRef;


	public MatchObjectDefinition( ExcelRow row )
	{
		PrefabName = Str( row, "Prefab Name" );
		m_prefabRef = new PrefabRef( PrefabName );
		if ( Str( row, "Type" ) != string.Empty )
			Type = row["Type"].Enum<MatchObjectDefinitionTypeID>();
		foreach ( string category in Str( row, "Categories" ).Split( ',' ) )
		{
			if ( category.Trim() != string.Empty )
				Categories.Add( Globals.GetEnumValue<CategoryID>( category.Trim() ) );
		}
		Rarity = Rarity.Rarities[ Str( row, "Rarity" ) == string.Empty ? RarityID.Common : row["Rarity"].Enum<RarityID>() ];
		ItemLevel = Int( row, "Item Level" );
		VisibleLevel = Int( row, "Visible Level" );
		CollectionBookSortOrder = Int( row, "Collection Book Sort Order" );

		m_nameLocID = Str( row, "Name" );
		m_namePluralLocID = Str( row, "Name Plural" );
		m_descriptionLocID = Str( row, "Description Short" );
		m_actionLocID = Str( row, "Action Text" );
		m_infoHeadlineLocID = Str( row, "Info Panel Headline" );
		Text2 = Str( row, "Text 2" );
		OnCreatedDialogID = Str( row, "On Created Dialog" );

		ChainLocID = Str( row, "Chain" );
		ChainPosition = Int( row, "Chain Position" );
		MatchRecipe = MatchRecipe.GetRecipeFor( PrefabName );

		if ( Str( row, "Size" ) != string.Empty )
		{
			RangeI size = row["Size"].RangeI();
			WidthInTiles = size.Min;
			HeightInTiles = size.Max;
		}
		RequiresCellPlacement = !Bool( row, "Off Grid" );
		Draggable = !Bool( row, "Not Draggable" );
		CanDropFarOutOfBounds = Bool( row, "Can Drop Far Out Of Bounds" );
		KeepAtBirthPoint = Bool( row, "Keep At Birth Point" );
		ZPush = Float( row, "Z Push" );

		Matchable = Bool( row, "Matchable" );
		CanSpawnDirectly = Bool( row, "Can Spawn Directly" );
		DragonPower = Int( row, "Dragon Power" );
		CreationScore = Int( row, "Creation Score" );
		UsesDynamicStrength = Bool( row, "Uses Dynamic Strength" );
		m_strength = Int( row, "Strength" );
		if ( Str( row, "Currency Stored" ) != string.Empty )
			CurrencyTypeStored = row["Currency Stored"].Enum<CurrencyID>();
		if ( Str( row, "Num Taps" ) != string.Empty )
			NumTaps = row["Num Taps"].RangeI();
		InfiniteTaps = Bool( row, "Infinite Taps" );
		ShowTapArrowBeforeFirstTap = Bool( row, "Show Tap Arrow" );
		if ( Str( row, "Tap Create" ) != string.Empty || Str( row, "Tap Custom Call" ) != string.Empty )
			TapBehavior = new OnTapBehaviorDefinition( row );
		SpawnsObjects = Str( row, "Loot Spawn Nearby" ) != string.Empty;
		if ( SpawnsObjects )
			SpawnDefinition = new SpawnBehaviorDefinition( row );
		SpawnAtSpawnersRoot = Bool( row, "Spawn At Spawners Root" );
		DiesAfterTimeout = Str( row, "Lifetime Range" ) != string.Empty;
		if ( DiesAfterTimeout )
			LifetimeRange = row["Lifetime Range"].RangeF();
		m_harvestLootRef = new LootTableRef( Str( row, "Harvest Loot" ) );
		HarvestCharges = Int( row, "Harvest Charges" );
		HarvestIsExhaustible = HarvestCharges > 0;
		StartingHP = Float( row, "Starting HP" );
		Shoots = Bool( row, "Shoots" );
		Stealable = Bool( row, "Stealable" );
		EnemyBreakable = Bool( row, "Enemy Breakable" );
		DragonBreakable = Bool( row, "Dragon Breakable" );
		ImmuneToDeathComponent = Bool( row, "Immune To Death" );
		InstaDeathOnDie = Bool( row, "Insta Death On Die" );
		IsDecayObject = Bool( row, "Decay Object" );
		TrackCreationInHomeLevels = Bool( row, "Track Creation In Home Levels" );
		FloatRegister2 = Float( row, "Register 2" );
		FloatRegister3 = Float( row, "Register 3" );
		TimedUnlockSeconds = Int( row, "Timed Unlock Seconds" );
		Event_CreatedFunction = CustomCall( row, "Event Created" );
		Event_DestroyedFunction = CustomCall( row, "Event Destroyed" );
		Event_AdjacentTileRestored = CustomCall( row, "Event Adjacent Tile Restored" );

		m_sellable = Bool( row, "Sellable" );
		m_sellableInEvents = Str( row, "Sellable In Events" ) == string.Empty ? m_sellable : Bool( row, "Sellable In Events" );
		m_sellValue = Int( row, "Sell Value" );
		m_sellValueInEvents = Str( row, "Sell Value In Events" ) == string.Empty ? m_sellValue : Int( row, "Sell Value In Events" );
		ConfirmSell = Bool( row, "Confirm Sell" );
		if ( Str( row, "Prevent Sell If Last In Category" ) != string.Empty )
			PreventSellIfLastInThisCategory = row["Prevent Sell If Last In Category"].Enum<CategoryID>();
		DisallowAsPrefabLoot = Bool( row, "Disallow As Prefab Loot" );
		m_dupeChance = Float( row, "Dupe Chance" );
		m_dupeChanceInEvents = Str( row, "Dupe Chance In Events" ) == string.Empty ? m_dupeChance : Float( row, "Dupe Chance In Events" );
		m_dupeCostGems = Int( row, "Dupe Cost Gems" );
		m_dupeCostGemsInEvents = Str( row, "Dupe Cost Gems In Events" ) == string.Empty ? m_dupeCostGems : Int( row, "Dupe Cost Gems In Events" );
		TakeHomeCost = Int( row, "Take Home Cost" );
		ForceIntoTakeHomeList = Bool( row, "Force Into Take Home List" );

		LEVEL_EGG_HomeProxy = Str( row, "Level Egg Home Proxy" );
		LEVEL_EGG_HomeProxy_Tier2 = Str( row, "Level Egg Home Proxy Tier 2" );
		LEVEL_EGG_Proxy_MinDragonPower = Int( row, "Level Egg Proxy Min Dragon Power" );

		m_winProxyRef = Str( row, "Win Proxy Prefab" ) == string.Empty ? null : new PrefabRef( Str( row, "Win Proxy Prefab" ) );
		m_chainBonusLootRef = new LootTableRef( Str( row, "Chain Bonus Loot" ) );
		m_transformOnLevelWinLootRef = new LootTableRef( Str( row, "Transform On Level Win Loot" ) );
		m_uniqueAppearSoundRef = Str( row, "SFX Unique Appear" ) == string.Empty ? null : new AudioClipRef( Str( row, "SFX Unique Appear" ) );
	}


	#region Loading
	public static void LoadMatchObjectDefs( out DataLoadStateID loadState, out float scriptLoadPercent )
	{
		if ( s_db == null )
		{
			s_db = new ExcelTextDatabase( k_DataResourceFileName );
			s_currentLoadRow = 0;
		}

		int lastRow = Math.Min( s_db.Rows.Count, s_currentLoadRow + k_rowsToLoadPerFrame );
		for ( ; s_currentLoadRow < lastRow; s_currentLoadRow++ )
		{
			ExcelRow row = s_db.Rows[ s_currentLoadRow ];
			if ( Str( row, "Prefab Name" ) == string.Empty )
				continue;

			MatchObjectDefinition def = ( Str( row, "Type" ) == MatchObjectDefinitionTypeID.Monster.ToString() ) ? new MonsterDefinition( row ) : new MatchObjectDefinition( row );
			if ( Definitions.ContainsKey( def.PrefabName ) )
			{
				GuiManager.ErrorMessage( "Found two object definitions with the same Prefab Name: " + def.PrefabName );
				continue;
			}
			Definitions.Add( def.PrefabName, def );
		}

		bool done = s_currentLoadRow >= s_db.Rows.Count;
		scriptLoadPercent = s_db.Rows.Count == 0 ? 1f : (float)s_currentLoadRow / s_db.Rows.Count;
		loadState = done ? DataLoadStateID.AllDataLoaded : DataLoadStateID.MoreDataToLoad;

		if ( done )
		{
			// Chains are built once every definition is known, in the order of their positions.
			List<MatchObjectDefinition> chained = new List<MatchObjectDefinition>();
			foreach ( MatchObjectDefinition def in Definitions.Values )
			{
				if ( def.HasChain )
					chained.Add( def );
			}
			chained.Sort( ( a, b ) => a.ChainPosition.CompareTo( b.ChainPosition ) );
			foreach ( MatchObjectDefinition def in chained )
			{
				def.ChainObj = DiscoveryChain.AddToChain( def );
			}
		}
	}

	public static void CleanUpAfterLoad()
	{
		s_db = null;
		s_currentLoadRow = 0;
	}

	private static string Str( ExcelRow row, string column )
	{
		return row.HasColumn( column ) ? row[ column ].String().Trim() : string.Empty;
	}

	private static int Int( ExcelRow row, string column )
	{
		return row.HasColumn( column ) ? row[ column ].Int32() : 0;
	}

	private static float Float( ExcelRow row, string column )
	{
		return row.HasColumn( column ) ? row[ column ].Float() : 0f;
	}

	private static bool Bool( ExcelRow row, string column )
	{
		return row.HasColumn( column ) && row[ column ].Bool();
	}

	private static MethodInfo CustomCall( ExcelRow row, string column )
	{
		string methodName = Str( row, column );
		if ( methodName == string.Empty )
			return null;

		MethodInfo method = typeof( CustomCalls ).GetMethod( methodName, BindingFlags.Public | BindingFlags.Static );
		if ( method == null )
			GuiManager.ErrorMessage( "Object definition " + row[ "Prefab Name" ].String() + " names a custom call that CustomCalls does not have: " + methodName );
		return method;
	}
	#endregion


	public static List<MatchObjectDefinition> GetDefinitionsForCategories( string[] categoryNames )
	{
		List<MatchObjectDefinition> result = new List<MatchObjectDefinition>();
		List<CategoryID> categories = new List<CategoryID>();
		foreach ( string name in categoryNames )
		{
			CategoryID id;
			if ( Enum.TryParse( name.Trim(), out id ) )
				categories.Add( id );
		}

		foreach ( MatchObjectDefinition def in Definitions.Values )
		{
			foreach ( CategoryID id in categories )
			{
				if ( def.HasCategory( id ) )
				{
					result.Add( def );
					break;
				}
			}
		}
		return result;
	}

	public bool HasCategory( CategoryID category )
	{
		return category == CategoryID.ANY || Categories.Contains( category );
	}

	public bool IsSameSize( MatchObjectDefinition other )
	{
		return WidthInTiles == other.WidthInTiles && HeightInTiles == other.HeightInTiles;
	}

	public int AreaInTiles { get { return WidthInTiles * HeightInTiles; } }
	public bool HasDragonPower { get { return DragonPower > 0; } }
	public bool IsEgg { get { return HasCategory( CategoryID.Eggs ); } }
	public bool IsWonder { get { return HasCategory( CategoryID.Wonders ); } }
	public bool IsAMonsterDef { get { return this is MonsterDefinition; } }
	public MonsterDefinition AsMonsterDef { get { return this as MonsterDefinition; } }

	// TEXT
	public string Name { get { return ScriptLocalization.Get( m_nameLocID ); } }
	public string EnglishName { get { return LanguageManager.GetEnglish( m_nameLocID ); } }
	public string NamePlural { get { return ScriptLocalization.Get( m_namePluralLocID ); } }
	public string DescriptionShort_Base { get { return ScriptLocalization.Get( m_descriptionLocID ); } }
	public string ActionText { get { return ScriptLocalization.Get( m_actionLocID ); } }
	public string InfoPanelHeadlineText { get { return ScriptLocalization.Get( m_infoHeadlineLocID ); } }
	public bool HasVisibleLevel { get { return VisibleLevel > 0; } }

	public string GetVisibleLevelText()
	{
		return "Level " + VisibleLevel;
	}

	public string GetVisibleLevelTextShortParenthetical()
	{
		return HasVisibleLevel ? "(Lv " + VisibleLevel + ")" : string.Empty;
	}

	// CHAIN
	public bool HasChain { get { return ChainLocID != string.Empty && ChainPosition > 0; } }
	public string ChainName { get { return ScriptLocalization.Get( ChainLocID ); } }
	public string EnglishChainName { get { return LanguageManager.GetEnglish( ChainLocID ); } }

	/// <summary>
	/// What a match of this object makes, from its recipe. A new list each call; callers consume it.
	/// </summary>
	public List<string> GetMatchOutputList()
	{
		return ( MatchRecipe == null ) ? new List<string>() : new List<string>( MatchRecipe.Outputs );
	}

	// ECONOMY
	public int GetStrength()
	{
		return m_strength;
	}

	public bool GetIsSellable( bool inEventArea )
	{
		return inEventArea ? m_sellableInEvents : m_sellable;
	}

	public int GetSellValue( bool inEventArea )
	{
		return inEventArea ? m_sellValueInEvents : m_sellValue;
	}

	public int OnTapGemCost { get { return TapBehavior == null ? 0 : TapBehavior.OnTapGemCost; } }

	public bool HasDupeChance( bool inEventArea )
	{
		return GetDupeChance( inEventArea ) > 0f;
	}

	public float GetDupeChance( bool inEventArea )
	{
		return inEventArea ? m_dupeChanceInEvents : m_dupeChance;
	}

	public int GetDupeCostGems( bool inEventArea )
	{
		return inEventArea ? m_dupeCostGemsInEvents : m_dupeCostGems;
	}

	// REFERENCES
	public GameObject Prefab { get { return m_prefabRef.Prefab; } }
	public GameObject WinProxyPrefab { get { return m_winProxyRef == null ? null : m_winProxyRef.Prefab; } }
	public LootTable HarvestLoot { get { return m_harvestLootRef.LootTable; } }
	public LootTable ChainBonusLootTable { get { return m_chainBonusLootRef.LootTable; } }
	public LootTable TransformOnLevelWinLootTable { get { return m_transformOnLevelWinLootRef.LootTable; } }
	public AudioClip SFX_UniqueAppearByMatchingSound { get { return m_uniqueAppearSoundRef == null ? null : m_uniqueAppearSoundRef.AudioClip; } }

	/// <summary>
	/// Creates this object and sets it into the given meta cell.
	/// </summary>
	public DrawnObject CreateInMetaCell( MetaCell metaCell, bool placeAtCellCenter = true, bool occupyCell = true )
	{
		DrawnObject newObject = DrawnObject.Create( PrefabName );
		if ( newObject == null )
			return null;

		if ( occupyCell && RequiresCellPlacement )
			newObject.OccupyMetaCell( metaCell );
		if ( placeAtCellCenter )
			newObject.SetRootPosition( metaCell.Center );
		return newObject;
	}

	/// <summary>
	/// Creates this object at a point and swoops it down into the given meta cell.
	/// </summary>
	public DrawnObject CreateInMetaCell_SwoopFrom( MetaCell metaCell, Vector2 startingPosition )
	{
		DrawnObject newObject = DrawnObject.Create( PrefabName );
		if ( newObject == null )
			return null;

		Globals.SwoopDropToMetaCell( newObject, metaCell, startingPosition );
		return newObject;
	}
}
