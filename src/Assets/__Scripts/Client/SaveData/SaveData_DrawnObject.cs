/*
 * Holds the saved state of one placed board object. It converts that state both ways: to and from
 * a keyed sync object through Export and Import, and to and from a versioned binary stream through
 * Write and Read. Most optional pieces are guarded by an m_exists_ flag, which decides whether the
 * value is emitted and which each loader sets again from what the input contains. Both loaders
 * bind the MatchObjectDefinition from the prefab name before anything else, so later steps such as
 * Read's spawn-charge fallback can consult it. Write and Read must keep the same field order. Read
 * uses the leading format number to skip or default fields that older streams lack.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;

// This data is persisted from the state that the objects are in
// at the time they get cached off.
public class SaveData_DrawnObject : ISyncObject {
	/// <summary>
	/// Written first by Write and stored under sync key 27 by Export. Read compares against it:
	/// below 3 a legacy list is skipped, 2 adds the dead-when-saved flag, 4 the alarm bonus, 5 the
	/// tile dimensions and 6 the original-initialized flag.
	/// </summary>
	public const int Format = 6;

	// Persistent state only (runtime state is excluded). Distillation of the possible
	// components that can pop up in the game editor.
	
	public ulong m_guid;
    /// <summary>
    /// Key into MatchObjectDefinition.Definitions; both loaders use it to bind Definition right
    /// after it is read.
    /// </summary>
    public string m_prefabName;
    /// <summary>
    /// Each m_exists_ flag says whether the value beside it is present. Export and Write skip the
    /// value when the flag is false, and the loaders set the flag from whether the key or stream
    /// entry was there.
    /// </summary>
    public bool m_exists_position;
	public Vector3 m_position;
	public bool m_exists_tapsLeft;
	public int m_tapsLeft; // Harvestable like rubble rocks
	public int m_startingTaps;
	public bool m_onTapCostPaid; // The first tap when we're extracting. After this, collecting is free.
	public bool m_exists_tapRechargeTimer;
	public SaveData_Timer m_tapRechargeTimer; // Recharge for extracting TapCurrency (rubble rock)
	public bool m_exists_harvestCharges;
	public int m_harvestChargesLeft;
	public int m_startingHarvestCharges;
	public bool m_exists_deathTimer;
	public SaveData_Timer m_deathTimerData;

    public bool m_exists_constructible;
	public SaveData_Constructible m_constructibleData;

    public bool m_exists_customLootBundle;
	public SaveData_LootBundle m_customLootData;
	
    public bool m_exists_spawnChargesLeft;
	public int m_spawnChargesLeft;
	
    public bool m_exists_dynamicStrength;
	public float m_dynamicStrength;

    public bool m_exists_objectLabelComponent;
    public SaveData_ObjectLabelComponent m_objectLabelComponent;
	
    public bool m_exists_monsterData;
    public SaveData_Monster m_monsterData;
	
    public bool m_exists_enemyNexus;
    public SaveData_EnemyNexus m_enemyNexus;

    public bool m_exists_monsterHome;
	public SaveData_MonsterHome m_monsterHomeComponent;
	
	/// <summary>
	/// Written on every path with no presence flag.
	/// </summary>
	public float m_hp;
	public bool m_isBeingCarried;
	/// <summary>
	/// Streams older than format 2 lack this value, so Read sets it to false for them.
	/// </summary>
	public bool m_wasDeadWhenSaved;

	public bool m_exists_alarmBonus;
	public string m_alarmBonusId;
	/// <summary>
	/// Exported as a string and parsed back by Import, which turns zero, negative or unparsable
	/// values into 0.
	/// </summary>
	public long m_alarmBonusStartingTime;
	
	/// <summary>
	/// Read from binary streams only at format 5 or later; earlier streams leave these three fields
	/// as they were.
	/// </summary>
	public int m_widthInTiles;
	public int m_heightInTiles;
	public bool m_requiresCellPlacement;

	/// <summary>
	/// Loaders default this to true for data that predates it: binary format below 6, or sync data
	/// without key 27.
	/// </summary>
	public bool m_isOriginalObjectInitialized;
	
	public SaveData_DrawnObject() {
	}
	
	/// <summary>
	/// Reads the binary form at once, so the reader must be positioned at this object's format
	/// number.
	/// </summary>
	public SaveData_DrawnObject(GGBinaryReader r) {
		Read(r);
	}
	
	public SaveData_DrawnObject(SyncData_DrawnObject syncData) {
		Import(syncData);
	}

	/// <summary>
	/// Returns true for an empty sync object, since there is no guid to check. Otherwise key 0 must
	/// parse as a ulong, e.g. "123" passes while "abc" or "-1" fails.
	/// </summary>
	public static bool ValidateDrawnObjectGuid(SyncData_DrawnObject drawnObj) {
		if (drawnObj.IsEmpty()) {
			return true;
		}
		ulong testGuid;
		string guidString = drawnObj.GetString(0);
		return ulong.TryParse(guidString, out testGuid);
	}
	
	/// <summary>
	/// Builds a keyed sync object with fixed numeric keys. Optional sections are added only when
	/// their flag is set and, for sub-objects, the object is non-null; Import then finds the key
	/// missing and clears the flag. Values are identified by key, so key 13 being set after 18 does
	/// not matter.
	/// </summary>
	public GGSyncObject Export() {
		GGSyncObject result = new GGSyncObject();
		
		result.SetValue(0, m_guid.ToString());
		result.SetValue(1, m_prefabName);
		
		if (m_exists_position) {
			// Passes the position through Globals.InfinityAndNaNCheck before storing it, but
			// leaves the field itself unchanged, unlike Write.
			Vector3 pos = Globals.InfinityAndNaNCheck(m_position);
			result.SetValue(2, SyncData_Vector3.Migrate(pos));
		}
		
		if (m_exists_tapsLeft) {
			result.SetValue(3, m_tapsLeft);
			result.SetValue(4, m_startingTaps);
		}
		
		if (m_exists_tapRechargeTimer && m_tapRechargeTimer != null) {
			result.SetValue(6, m_tapRechargeTimer.Export());
		}
		// The tap-cost flag is always exported, even when neither the taps nor the timer section
		// is.
		result.SetValue(5, m_onTapCostPaid);
		
		
		if (m_exists_harvestCharges) {
			result.SetValue(7, m_harvestChargesLeft);
			result.SetValue(8, m_startingHarvestCharges);
		}
		
		if (m_exists_deathTimer && m_deathTimerData != null) {
			result.SetValue(9, m_deathTimerData.Export());
		}
		
		if (m_exists_constructible && m_constructibleData != null) {
			result.SetValue(10, m_constructibleData.Export());
		}
		
		if (m_exists_customLootBundle && m_customLootData != null) {
			result.SetValue(11, m_customLootData.Export());
		}
		
		if (m_exists_spawnChargesLeft) {
			result.SetValue(12, m_spawnChargesLeft);
		}
		
		if (m_exists_objectLabelComponent && m_objectLabelComponent != null) {
			result.SetValue(14, m_objectLabelComponent.Export());
		}
		
		if (m_exists_monsterData && m_monsterData != null) {
			result.SetValue(15, m_monsterData.Export());
		}
		
		if (m_exists_enemyNexus && m_enemyNexus != null) {
			result.SetValue(16, m_enemyNexus.Export());
		}
		
		result.SetValue(18, m_hp);
		if (m_exists_dynamicStrength) {
			result.SetValue(13, m_dynamicStrength);
		}
		
		if (m_exists_monsterHome && m_monsterHomeComponent != null) {
			result.SetValue(17, m_monsterHomeComponent.Export());
		}

		result.SetValue(19, m_isBeingCarried);
		result.SetValue(20, m_wasDeadWhenSaved);

		if (m_exists_alarmBonus) {
			result.SetValue(21, m_alarmBonusId);
			// The long start time goes out as a string; Import reads it back with Int64.TryParse.
			result.SetValue(22, m_alarmBonusStartingTime.ToString());
		}
		
		result.SetValue(23, m_widthInTiles);
		result.SetValue(24, m_heightInTiles);
		result.SetValue(25, m_requiresCellPlacement);
		// Key 27 records the format, and Import treats its presence as the sign that key 26 holds
		// a saved value.
		result.SetValue(27, (int)Format);
		
		result.SetValue(26, m_isOriginalObjectInitialized);
		return result;
	}
	
	/// <summary>
	/// Rebuilds the fields from a keyed sync object. Presence flags come from ContainsKey or
	/// TryGetSyncObject, and each present sub-object is wrapped in its SaveData_ class. Values read
	/// with GetInt, GetFloat, GetBool or GetString outside a flag check are taken without any
	/// presence test.
	/// </summary>
	public void Import(GGSyncObject syncData) {
		string guidStr = syncData.GetString(0);
		// TryParse sets m_guid to 0 when the string does not parse, so a corrupted entry loads
		// with guid 0 after the error is logged.
		if (!UInt64.TryParse(guidStr, out m_guid)) {
			Debug.LogError(string.Format("Failed to import DrawnObject guid: '{0}' -- user data is probably corrupted!", guidStr));
		}
		m_prefabName = syncData.GetString(1);

		// Bound here so Definition is ready before the rest of the object is rebuilt.
		SetDefFromLoadedPrefabNameIfValid();

		SyncData_Vector3 pos;
		m_exists_position = syncData.TryGetSyncObject(2, out pos);
		if (m_exists_position) {
			m_position = pos.ToVector3();
		}
		
		// Key 3 alone decides the taps section; key 4 is read along with it without its own check.
		m_exists_tapsLeft = syncData.ContainsKey(3);
		if (m_exists_tapsLeft) {
			m_tapsLeft = syncData.GetInt(3);
			m_startingTaps = syncData.GetInt(4);
		}
		
		SyncData_Timer tapRechargeTimerData;
		m_exists_tapRechargeTimer = syncData.TryGetSyncObject(6, out tapRechargeTimerData);
		if (m_exists_tapRechargeTimer) {
			m_tapRechargeTimer = new SaveData_Timer(tapRechargeTimerData);
		}
		
		m_onTapCostPaid = syncData.GetBool(5);
		
		m_exists_harvestCharges = syncData.ContainsKey(7);
		if (m_exists_harvestCharges) {
			m_harvestChargesLeft = syncData.GetInt(7);
			m_startingHarvestCharges = syncData.GetInt(8);
		}
		
		SyncData_Timer deathTimerData;
		m_exists_deathTimer = syncData.TryGetSyncObject(9, out deathTimerData);
		if (m_exists_deathTimer) {
			m_deathTimerData = new SaveData_Timer(deathTimerData);
		}
		
		SyncData_Constructible constructibleData;
		// A present but empty constructible entry counts as absent. This branch only ever sets
		// m_exists_constructible to true and never clears it.
		if (syncData.TryGetSyncObject(10, out constructibleData) && !constructibleData.IsEmpty()) {
			m_exists_constructible = true;
			m_constructibleData = new SaveData_Constructible(constructibleData);
		}
		
		SyncData_LootBundle customLootData;
		m_exists_customLootBundle = syncData.TryGetSyncObject(11, out customLootData);
		if (m_exists_customLootBundle) {
			m_customLootData = new SaveData_LootBundle(customLootData);
		}
		
		m_exists_spawnChargesLeft = syncData.ContainsKey(12);
		if (m_exists_spawnChargesLeft) {
			m_spawnChargesLeft = syncData.GetInt(12);
		}
		
		SyncData_ObjectLabelComponent LabelCompData;
		m_exists_objectLabelComponent = syncData.TryGetSyncObject(14, out LabelCompData);
		if (m_exists_objectLabelComponent) {
			m_objectLabelComponent = new SaveData_ObjectLabelComponent(LabelCompData);
		}
		
		SyncData_Monster monsterData;
		m_exists_monsterData = syncData.TryGetSyncObject(15, out monsterData);
		if (m_exists_monsterData) {
			m_monsterData = new SaveData_Monster(monsterData);
		}
		
		SyncData_EnemyNexus enemyNexusData;
		m_exists_enemyNexus = syncData.TryGetSyncObject(16, out enemyNexusData);
		if (m_exists_enemyNexus) {
			m_enemyNexus = new SaveData_EnemyNexus(enemyNexusData);
		}

		m_hp = syncData.GetFloat(18);

		m_exists_dynamicStrength = syncData.ContainsKey(13);
		if (m_exists_dynamicStrength) {
			m_dynamicStrength = syncData.GetFloat(13);
		}
		
		SyncData_MonsterHome monsterHomeData;
		m_exists_monsterHome = syncData.TryGetSyncObject(17, out monsterHomeData);
		if (m_exists_monsterHome) {
			m_monsterHomeComponent = new SaveData_MonsterHome(monsterHomeData);
		}

		m_isBeingCarried = syncData.GetBool(19);
		m_wasDeadWhenSaved = syncData.GetBool(20);

		m_exists_alarmBonus = syncData.ContainsKey(21);
		if (m_exists_alarmBonus) {
			m_alarmBonusId = syncData.GetString(21);
			string alarmBonusStartingTimeStr = syncData.GetString(22);
			Int64 startingTime;
			// The parse result is ignored: on failure startingTime is 0. The next line maps 0 or
			// any negative value to 0, e.g. "-5" loads as 0 and "1700" as 1700.
			Int64.TryParse(alarmBonusStartingTimeStr, out startingTime);
			m_alarmBonusStartingTime = startingTime <= 0 ? 0 : startingTime;
		}
		
		m_widthInTiles = syncData.GetInt(23);
		m_heightInTiles = syncData.GetInt(24);
		m_requiresCellPlacement = syncData.GetBool(25);
		
		if (!syncData.HasKey(27)) {
			// This object was saved before the format key was introduced,
			// so treat it as already initialized.
			m_isOriginalObjectInitialized = true;
		} else {
			m_isOriginalObjectInitialized = syncData.GetBool(26);
		}
	}
	
	MatchObjectDefinition _definition;
	/// <summary>
	/// Looks up m_prefabName in MatchObjectDefinition.Definitions on first use and caches the
	/// result. On a miss it logs an error and returns null. Because null is not cached, the lookup
	/// and the log repeat on every later access. The setter replaces the cached definition
	/// directly.
	/// </summary>
	public MatchObjectDefinition Definition {
		get {
			if (_definition == null) {
				bool success = MatchObjectDefinition.Definitions.TryGetValue(m_prefabName, out _definition);
				if (!success) {
					Debug.LogError(string.Format("Couldn't find definition for {0}",m_prefabName));
				}
			}
			return _definition;
		}
		set {
			_definition = value;
		}
	}
	
	/// <summary>
	/// Checks only that the prefab name is a known definition key, without touching the cached
	/// Definition.
	/// </summary>
	public bool IsValid() {
		if (!MatchObjectDefinition.Definitions.ContainsKey(m_prefabName)) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns Definition, which is null, after an error log, when the prefab name is unknown.
	/// </summary>
	public MatchObjectDefinition GetDefIfValid() {
		return Definition;
	}
	
	/// <summary>
	/// Binds Definition only when the name is non-empty and known. An empty name raises a GUI error
	/// message, and an unknown name leaves the definition unbound for the Definition getter to
	/// retry later.
	/// </summary>
	private void SetDefFromLoadedPrefabNameIfValid() {
		if (string.IsNullOrEmpty(m_prefabName)) {
			GuiManager.ErrorMessage("m_prefabName is null!");
			return;
		}
		
		// It is legal for the prefab name to not exist in the def list because that may indicate
		// being in a different version than expected.
		if (!MatchObjectDefinition.Definitions.ContainsKey(m_prefabName)) {
			return;
		}
		
		// Bind definition to save data
		Definition = MatchObjectDefinition.Definitions[m_prefabName];
	}
	
	/// <summary>
	/// Emits the binary form in a fixed order that Read mirrors field for field: format, guid,
	/// name, then each optional section as its flag followed by its value. A set flag writes its
	/// sub-object without a null check, so flags and sub-objects must agree before this is called.
	/// A new field has to be appended here and in Read behind a higher Format.
	/// </summary>
	public void Write(GGBinaryWriter w) {
		w.Write(Format);
		w.Write(m_guid);
		w.Write(m_prefabName);
		
		w.Write(m_exists_position);
		if (m_exists_position) {
			// Unlike Export, this stores the checked position back into the field before writing
			// it.
			m_position = Globals.InfinityAndNaNCheck(m_position);
			w.Write(m_position);
		}
		
		w.Write(m_exists_tapsLeft);
		if (m_exists_tapsLeft) {
			w.Write(m_tapsLeft);
			w.Write(m_startingTaps);
		}
				
		w.Write(m_exists_tapRechargeTimer);
		if (m_exists_tapRechargeTimer) {
			m_tapRechargeTimer.Write(w);
		}
		w.Write(m_onTapCostPaid);
		
		w.Write(m_exists_harvestCharges);
		if (m_exists_harvestCharges) {
			w.Write(m_harvestChargesLeft);
			w.Write(m_startingHarvestCharges);
		}
		
		w.Write(m_exists_deathTimer);
		if (m_exists_deathTimer) {
			m_deathTimerData.Write(w);
		}

		w.Write(m_exists_constructible);
		if (m_exists_constructible) {
			m_constructibleData.Write(w);
		}
		
		w.Write(m_exists_customLootBundle);
		if (m_exists_customLootBundle) {
			m_customLootData.Write(w);
		}

		w.Write(m_exists_spawnChargesLeft);
		if (m_exists_spawnChargesLeft) {
			w.Write(m_spawnChargesLeft);
		}
		
		w.Write(m_exists_objectLabelComponent);
		if (m_exists_objectLabelComponent) {
			m_objectLabelComponent.Write(w);
		}
		
		w.Write(m_exists_monsterData);
		if (m_exists_monsterData) {
			m_monsterData.Write(w);
		}
		
		w.Write(m_exists_enemyNexus);
		if (m_exists_enemyNexus) {
			m_enemyNexus.Write(w);
		}
		
		// m_hp sits between the nexus and dynamic-strength sections; moving it would misalign
		// every later field on read.
		w.Write(m_hp);
		w.Write(m_exists_dynamicStrength);
		if (m_exists_dynamicStrength) {
			w.Write(m_dynamicStrength);
		}
		
		w.Write(m_exists_monsterHome);
		if (m_exists_monsterHome) {
			m_monsterHomeComponent.Write(w);
		}

		w.Write(m_isBeingCarried);
		w.Write(m_wasDeadWhenSaved);

		// Alarm.
		w.Write(m_exists_alarmBonus);
		if (m_exists_alarmBonus) {
			w.Write(m_alarmBonusId);
			w.Write(m_alarmBonusStartingTime);
		}
		
		// Dimensions.
		w.Write(m_widthInTiles);
		w.Write(m_heightInTiles);
		w.Write(m_requiresCellPlacement);
		w.Write(m_isOriginalObjectInitialized);
	}
	
	/// <summary>
	/// Reads fields in Write's order, using the leading format number to skip or default sections
	/// that older streams do not contain. Definition is bound right after the prefab name so the
	/// spawn-charge fallback below can use it.
	/// </summary>
	public void Read(GGBinaryReader r) {
		int format = r.Read<int>();
		
		m_guid = r.Read<ulong>();
		m_prefabName = r.Read<string>();
		
		SetDefFromLoadedPrefabNameIfValid();
		
		m_exists_position = r.Read<bool>();
		if (m_exists_position) {
			m_position = r.Read<Vector3>();
			m_position = Globals.InfinityAndNaNCheck(m_position);
		}
		
		m_exists_tapsLeft = r.Read<bool>();
		if (m_exists_tapsLeft) {
			m_tapsLeft = r.Read<int>();
			m_startingTaps = r.Read<int>();
		}
		
		m_exists_tapRechargeTimer = r.Read<bool>();
		if (m_exists_tapRechargeTimer) {
			m_tapRechargeTimer = new SaveData_Timer(r);
		}
		m_onTapCostPaid = r.Read<bool>();

		m_exists_harvestCharges = r.Read<bool>();
		if (m_exists_harvestCharges) {
			m_harvestChargesLeft = r.Read<int>();
			m_startingHarvestCharges = r.Read<int>();
		}
		
		m_exists_deathTimer = r.Read<bool>();
		if (m_exists_deathTimer) {
			m_deathTimerData = new SaveData_Timer(r);
		}

		m_exists_constructible = r.Read<bool>();
		if (m_exists_constructible) {
			m_constructibleData = new SaveData_Constructible(r);
		}
		
		m_exists_customLootBundle = r.Read<bool>();
		if (m_exists_customLootBundle) {
			m_customLootData = new SaveData_LootBundle(r);
		}

		m_exists_spawnChargesLeft = r.Read<bool>();
		if (m_exists_spawnChargesLeft) {
			m_spawnChargesLeft = r.Read<int>();
		} else if ((Definition != null) && (Definition.SpawnDefinition != null) && !Definition.SpawnDefinition.HasInfiniteSpawns) {
			m_spawnChargesLeft = Definition.SpawnDefinition.SpawnCycleCharges;
		}
		
		m_exists_objectLabelComponent = r.Read<bool>();
		if (m_exists_objectLabelComponent) {
			m_objectLabelComponent = new SaveData_ObjectLabelComponent(r);
		}
		
		m_exists_monsterData = r.Read<bool>();
		if (m_exists_monsterData) {
			m_monsterData = new SaveData_Monster(r);
		}
		
		// Streams before format 3 still carry a flag here and, if it is set, a string list. Both
		// are read and discarded only to keep the stream aligned.
		if (format < 3) {
			// Passthrough data no longer exists.
			bool exists_monsterDrop = r.Read<bool>();
			if (exists_monsterDrop) {
				r.ReadList<string>();
			}
		}
		
		m_exists_enemyNexus = r.Read<bool>();
		if (m_exists_enemyNexus) {
			m_enemyNexus = new SaveData_EnemyNexus(r);
		}
		
		m_hp = r.Read<float>();
		m_exists_dynamicStrength = r.Read<bool>();
		if (m_exists_dynamicStrength) {
			m_dynamicStrength = r.Read<float>();
		}
		
		m_exists_monsterHome = r.Read<bool>();
		if (m_exists_monsterHome) {
			m_monsterHomeComponent = new SaveData_MonsterHome(r);
		}
		
		m_isBeingCarried = r.Read<bool>();
		if (format >= 2) {
			m_wasDeadWhenSaved = r.Read<bool>();
		}
		else {
			m_wasDeadWhenSaved = false;
		}

		// Before format 4 there is no alarm data, so the alarm fields keep their current values,
		// false and unset on a fresh instance.
		if (format >= 4) {
			m_exists_alarmBonus = r.Read<bool>();
			if (m_exists_alarmBonus) {
				m_alarmBonusId = r.Read<string>();
				m_alarmBonusStartingTime = r.Read<Int64>();
			}
		}
		
		if (format >= 5) {
			m_widthInTiles = r.Read<int>();
			m_heightInTiles = r.Read<int>();
			m_requiresCellPlacement = r.Read<bool>();
		}

		if (format >= 6) {
			m_isOriginalObjectInitialized = r.Read<bool>();
		} else {
			m_isOriginalObjectInitialized = true;
		}
	}
}
