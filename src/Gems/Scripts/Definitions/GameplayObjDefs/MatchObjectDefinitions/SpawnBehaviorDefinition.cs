using System;
using UnityEngine;

public class SpawnBehaviorDefinition
{
	// LOOT TABLE SPAWNING
	LootTableRef _spawnNearby_LootTableRef;
	public LootTable SpawnNearby_LootTable
	{
		get
		{
			return _spawnNearby_LootTableRef == null ? null : _spawnNearby_LootTableRef.LootTable;
		}
	}

	/// <summary>
	/// Any negative value means unlimited; stays -1 when the column is empty.
	/// </summary>
	public int SpawnCycleCharges = -1; // how many times can this object spawn things before it goes away?
	public RangeI SpawnCountPerPulse;
	public RangeF SpawnPulseSecondsRange; // how often to try to spawn something.

	// some variations for fancy ones
	public bool SuppressSpawnSwoop;
	public bool ShowProgressBar;

	// when we spawn a thing, how far away can it go?
	public int SpawnRadius;
	
	// SFX in response to spawning something out
	AudioClipRef _sfxSpawnItemRef;
    public AudioClip SFX_SpawnItem {
		get
		{
			return _sfxSpawnItemRef == null ? null : _sfxSpawnItemRef.AudioClip;
		}
	}
	
	public bool HasInfiniteSpawns { get { return SpawnCycleCharges < 0; } }

	public SpawnBehaviorDefinition(ExcelRow row)
	{
		_spawnNearby_LootTableRef = new LootTableRef((string)row["Loot Spawn Nearby"]);
		SpawnPulseSecondsRange = (RangeF)row["Loot Spawn Pulse Time Range"];

		SpawnRadius = (int)row["Loot Spawn Radius"];
		SuppressSpawnSwoop = (bool)row["Loot Spawn Suppress Swoop"];
		
		// The column is optional; if it is absent or empty the clip stays null and the spawner
		// uses its default sound.
		if(row.HasColumn ("Loot Spawn SFX") && row["Loot Spawn SFX"].HasValue)
		{
			_sfxSpawnItemRef = new AudioClipRef((string)row["Loot Spawn SFX"]);
		}

		if(row["Loot Spawn Count Range"].HasValue)
		{
			SpawnCountPerPulse = (RangeI)row["Loot Spawn Count Range"];
		}
		else
		{
			// With no range given, each pulse spawns exactly one item.
			SpawnCountPerPulse = new RangeI(1, 1);
		}

		// The column always exists, but an empty cell keeps the unlimited default.
		if(row["Loot Spawn Cycle Charges"].HasValue)
		{
			SpawnCycleCharges = (int)row["Loot Spawn Cycle Charges"];
		}

		// The column is optional; if it is absent no progress bar is shown.
		if(row.HasColumn ("Loot Spawn Show Progress Bar"))
		{
			ShowProgressBar = (bool)row["Loot Spawn Show Progress Bar"];
		}
	}
}
