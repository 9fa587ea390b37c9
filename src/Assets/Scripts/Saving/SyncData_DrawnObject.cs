/*
 * Lists the sync-object keys for a drawn object, each pinned to an explicit number so key values
 * do not depend on declaration order.
 */
using BrataRen.MergeDragons;

using UnityEngine;
using UnityEngine.Assertions;

// sync data

public class SyncData_DrawnObject : GGSyncObject {
    public enum Keys
    {
        /// <summary>
        /// Declared first but numbered 27, one past the highest field key, 26.
        /// </summary>
        Version = 27,
		Guid = 0,
		PrefabName = 1,
		Position = 2,
		TapsLeft = 3,
		StartingTaps = 4,
		TapCostPaid = 5,
		TapRechargeTimer = 6,
		HarvestChargesLeft = 7,
		StartingHarvestCharges = 8,
		DeathTimer = 9,
		ConstructibleData = 10,
		CustomLootData = 11,
		SpawnChargesLeft = 12,
		DynamicStrength = 13,
		ObjectLabel = 14,
		MonsterData = 15,
		EnemyNexus = 16,
		MonsterHome = 17,
        Hitpoints = 18,
		IsBeingCarried = 19,
        WasDeadWhenSaved = 20,
        AlarmBonusID = 21,
        AlarmBonusStartTime = 22,
        WidthInTiles = 23,
        HeightInTiles = 24,
        RequiresCellPlacement = 25,
        IsOriginalObjectInitialized = 26
    }
}
