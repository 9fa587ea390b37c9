using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What an object does when tapped, read from the "Tap ..." columns of its row in the object data table.
/// </summary>
public class OnTapBehaviorDefinition
{
	LootTableRef _createOnTapRef;
	LootTableRef _bonusLootRef;
	LootTableRef _bonusLoot2Ref;
	string _bonusLootListName;
	AudioClipRef _audioClipRef;

	public LootTable CreateOnTap { get { return _createOnTapRef.LootTable; } }
	public RangeI CreationCount_Range = new RangeI( 1, 1 );
	public bool UseLootOrb;
	public LootTable BonusLoot { get { return _bonusLootRef.LootTable; } }
	public RangeI BonusLootCount_Range = new RangeI( 1, 1 );
	public LootTable BonusLoot_2 { get { return _bonusLoot2Ref.LootTable; } }
	public RangeI BonusLoot_2_CountRange = new RangeI( 1, 1 );
	public float BonusLoot_2_Chance;
	public LootListDefinition BonusLootList { get { return LootListDefinition.Get( _bonusLootListName ); } }

	public bool DieOnTap;
	public bool RechargesTaps;
	public float RechargeTapEveryNSeconds;
	public bool Has_AutoTap;
	public float AutoTap_Seconds;
	public bool HasOnTapGemCost;
	public int OnTapGemCost;

	public string OnTapParticles;
	public AudioClip AudioClip { get { return _audioClipRef == null ? null : _audioClipRef.AudioClip; } }
	public MethodInfo Event_CustomTapFunction;

	public OnTapBehaviorDefinition( ExcelRow row )
	{
		_createOnTapRef = new LootTableRef( Str( row, "Tap Create" ) );
		if ( Str( row, "Tap Create Count Range" ) != string.Empty )
			CreationCount_Range = row["Tap Create Count Range"].RangeI();
		UseLootOrb = Has( row, "Tap Use Loot Orb" ) && row["Tap Use Loot Orb"].Bool();
		_bonusLootRef = new LootTableRef( Str( row, "Tap Bonus Loot" ) );
		if ( Str( row, "Tap Bonus Loot Count Range" ) != string.Empty )
			BonusLootCount_Range = row["Tap Bonus Loot Count Range"].RangeI();
		_bonusLoot2Ref = new LootTableRef( Str( row, "Tap Bonus Loot 2" ) );
		if ( Str( row, "Tap Bonus Loot 2 Count Range" ) != string.Empty )
			BonusLoot_2_CountRange = row["Tap Bonus Loot 2 Count Range"].RangeI();
		if ( Has( row, "Tap Bonus Loot 2 Chance" ) )
			BonusLoot_2_Chance = row["Tap Bonus Loot 2 Chance"].Float();
		_bonusLootListName = Str( row, "Tap Bonus Loot List" );

		DieOnTap = Has( row, "Tap Die On Tap" ) && row["Tap Die On Tap"].Bool();
		if ( Has( row, "Tap Recharge Seconds" ) )
			RechargeTapEveryNSeconds = row["Tap Recharge Seconds"].Float();
		RechargesTaps = RechargeTapEveryNSeconds > 0f;
		if ( Has( row, "Tap Auto Tap Seconds" ) )
			AutoTap_Seconds = row["Tap Auto Tap Seconds"].Float();
		Has_AutoTap = AutoTap_Seconds > 0f;
		if ( Has( row, "Tap Gem Cost" ) )
			OnTapGemCost = row["Tap Gem Cost"].Int32();
		HasOnTapGemCost = OnTapGemCost > 0;

		OnTapParticles = Str( row, "Tap Particles" ) == string.Empty ? null : Str( row, "Tap Particles" );
		if ( Str( row, "Tap SFX" ) != string.Empty )
			_audioClipRef = new AudioClipRef( Str( row, "Tap SFX" ) );

		string customCall = Str( row, "Tap Custom Call" );
		if ( customCall != string.Empty )
		{
			Event_CustomTapFunction = typeof( Component_OnTapBehavior ).GetMethod( customCall, BindingFlags.Public | BindingFlags.Instance );
			if ( Event_CustomTapFunction == null )
				GuiManager.ErrorMessage( "Tap Custom Call names a method that Component_OnTapBehavior does not have: " + customCall );
		}
	}

	/// <summary>
	/// The prefab names a tap can give: every entry of its loot tables and of its loot list.
	/// </summary>
	public IEnumerable<string> ScrapePrefabNames()
	{
		List<string> names = new List<string>();
		foreach ( LootTable table in new LootTable[] { CreateOnTap, BonusLoot, BonusLoot_2 } )
		{
			if ( table != null )
				names.AddRange( table.GetAllLoots() );
		}
		if ( BonusLootList != null )
		{
			foreach ( ItemAmountPair pair in BonusLootList.Items )
				names.Add( pair.ItemID );
		}
		return names.Distinct();
	}

	static bool Has( ExcelRow row, string column )
	{
		return row.HasColumn( column ) && row[column].HasValue;
	}

	static string Str( ExcelRow row, string column )
	{
		return row.HasColumn( column ) ? row[column].String().Trim() : string.Empty;
	}
}
