using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;

// player-wide data: currencies, event data, daily quest, challenge level time boost, the level the game was left in and the most recent home
public class SaveData_PlayerData : IBinarySerialization, ISyncObject
{
	public const int Format = 1;

	static readonly CurrencyID[] s_currencies = { CurrencyID.Emblems, CurrencyID.Stone, CurrencyID.Premium, CurrencyID.Energy, CurrencyID.Life };
	static readonly SyncData_Player.Keys[] s_amountKeys = { SyncData_Player.Keys.Emblems, SyncData_Player.Keys.Stone, SyncData_Player.Keys.Premium, SyncData_Player.Keys.Energy, SyncData_Player.Keys.Life };
	static readonly SyncData_Player.Keys[] s_capKeys = { SyncData_Player.Keys.CapEmblems, SyncData_Player.Keys.CapStone, SyncData_Player.Keys.CapPremium, SyncData_Player.Keys.CapEnergy, SyncData_Player.Keys.CapLife };

	public int[] m_amounts = new int[s_currencies.Length];
	public int[] m_caps = new int[s_currencies.Length];
	public int eventCurrencyValue;
	public bool HasReceivedFreeTimeBoost;
	public List<SaveData_Event> eventsData = new List<SaveData_Event>();
	public SaveData_DailyQuest m_dailyQuestData;
	public string m_savedInLevelID = string.Empty;	// the level the game was saved in, when it was saved inside one (not on the way out)
	public string m_mostRecentHomeID = string.Empty;
	public ulong m_nextEnergyTimestamp;	// the next energy appointment; 0: none saved
	public SaveData_Shop m_shopData;	// the shops' unlocks, purchases and the timed shop's offer
	public ulong m_timeOfLastDailyChest;	// epoch seconds of the daily chest last taken; 0: none
	public int m_totalDailyChestsReceived;
	public List<SaveData_VictoryChest> m_victoryChests = new List<SaveData_VictoryChest>();	// the victory chest room's slots

	public static SaveData_PlayerData GetSaveDataObject()
	{
		var data = new SaveData_PlayerData();
		for (int i = 0; i < s_currencies.Length; ++i)
		{
			data.m_amounts[i] = Currencies.GetCurrencyAmount(s_currencies[i]);
			data.m_caps[i] = Currencies.CurrencyCaps[s_currencies[i]];
		}
		if (Currencies.s_nextEnergyTime != null)
			data.m_nextEnergyTimestamp = Currencies.s_nextEnergyTime;
		data.m_shopData = ShopSaveManager.GetSaveDataObject();
		GGCurrencyManager.OnSave(data);
		GGEventManager.OnSave(data);
		GGChallengeLevelController.OnSave(data);
		GGDailyChestsManager.OnSave(data);
		VictoryChestManager.OnSave(data);
		if (Game.Instance != null && Game.Instance.DailyQuestManager != null)
			data.m_dailyQuestData = Game.Instance.DailyQuestManager.GetSaveDataObject();
		if (Game.Instance != null)
		{
			if (Game.Instance.CurrentLevel != null && !Game.IsChangingScenes)
				data.m_savedInLevelID = Game.Instance.CurrentLevel.ID;
			data.m_mostRecentHomeID = Game.Instance.m_mostRecentHomeID;
		}
		return data;
	}

	public void InitGameWithLoadedPlayerData()
	{
		for (int i = 0; i < s_currencies.Length; ++i)
		{
			Currencies.CurrencyCaps[s_currencies[i]] = m_caps[i];
			Currencies.SetCurrencyAmount(s_currencies[i], m_amounts[i], true);
		}
		Currencies.s_nextEnergyTime = m_nextEnergyTimestamp != 0 ? new TimeStamp(new SaveData_TimeStamp { m_timestamp = m_nextEnergyTimestamp }) : new TimeStamp(Currencies.k_energyEveryNSeconds);
		Currencies.s_nextLifeTime = new TimeStamp(Currencies.k_lifeEveryNSeconds);
		if (eventsData == null)
			eventsData = new List<SaveData_Event>();
		if (Game.Instance != null)
		{
			Game.Instance.GamePreviouslyExitedOnLevelID = m_savedInLevelID ?? string.Empty;
			Game.Instance.m_mostRecentHomeID = m_mostRecentHomeID ?? string.Empty;
		}
		if (m_shopData != null)
			ShopSaveManager.InitFromSaveData(m_shopData);
		GGCurrencyManager.OnLoad(this);
		GGEventManager.OnLoad(this);
		GGChallengeLevelController.OnLoad(this);
		GGDailyChestsManager.OnLoad(this);
		VictoryChestManager.OnLoad(this);
	}

	#region ISyncObject

	public GGSyncObject Export()
	{
		SyncData_Player save = new SyncData_Player();
		for (int i = 0; i < s_currencies.Length; ++i)
		{
			save.SetValue((int)s_amountKeys[i], m_amounts[i]);
			save.SetValue((int)s_capKeys[i], m_caps[i]);
		}
		save.SetValue((int)SyncData_Player.Keys.EventCurrencyValue, eventCurrencyValue);
		save.SetValue((int)SyncData_Player.Keys.HasReceivedFreeTimeBoost, HasReceivedFreeTimeBoost);
		save.SetValue((int)SyncData_Player.Keys.EventsData, GGSyncUtils.SerializeSyncObjectList(eventsData));
		if (m_dailyQuestData != null)
			save.SetValue((int)SyncData_Player.Keys.DailyQuestData, m_dailyQuestData.Export());
		save.SetValue((int)SyncData_Player.Keys.WasSavedInLevel, !string.IsNullOrEmpty(m_savedInLevelID));
		save.SetValue((int)SyncData_Player.Keys.SavedInLevelId, m_savedInLevelID);
		save.SetValue((int)SyncData_Player.Keys.MostRecentHomeId, m_mostRecentHomeID);
		save.SetValue((int)SyncData_Player.Keys.SaveDataNextEnergyTimestamp, m_nextEnergyTimestamp.ToString());
		if (m_shopData != null)
			save.SetValue((int)SyncData_Player.Keys.ShopSaveData, m_shopData.Export());
		save.SetValue((int)SyncData_Player.Keys.TimeOfLastDailyChest, m_timeOfLastDailyChest.ToString());
		save.SetValue((int)SyncData_Player.Keys.TotalDailyChestsReceived, m_totalDailyChestsReceived);
		save.SetValue((int)SyncData_Player.Keys.VictoryChestsInventory, GGSyncUtils.SerializeSyncObjectList(m_victoryChests));
		return save;
	}

	public void Import(GGSyncObject syncData)
	{
		for (int i = 0; i < s_currencies.Length; ++i)
		{
			m_amounts[i] = syncData.GetInt((int)s_amountKeys[i]);
			m_caps[i] = syncData.GetInt((int)s_capKeys[i]);
		}
		eventCurrencyValue = syncData.GetInt((int)SyncData_Player.Keys.EventCurrencyValue);
		HasReceivedFreeTimeBoost = syncData.GetBool((int)SyncData_Player.Keys.HasReceivedFreeTimeBoost);
		m_savedInLevelID = syncData.GetBool((int)SyncData_Player.Keys.WasSavedInLevel) ? syncData.GetString((int)SyncData_Player.Keys.SavedInLevelId) : string.Empty;
		m_mostRecentHomeID = syncData.GetString((int)SyncData_Player.Keys.MostRecentHomeId) ?? string.Empty;
		m_nextEnergyTimestamp = syncData.GetULong((int)SyncData_Player.Keys.SaveDataNextEnergyTimestamp);
		GGSyncObject shopSync;
		m_shopData = null;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.ShopSaveData, out shopSync))
		{
			m_shopData = new SaveData_Shop();
			m_shopData.Import(shopSync);
		}
		m_timeOfLastDailyChest = syncData.GetULong((int)SyncData_Player.Keys.TimeOfLastDailyChest);
		m_totalDailyChestsReceived = syncData.GetInt((int)SyncData_Player.Keys.TotalDailyChestsReceived);
		m_victoryChests = new List<SaveData_VictoryChest>();
		foreach (GGSyncObject chestSync in GGSyncUtils.TryDeserializeSyncObjectList<GGSyncObject>(syncData, (int)SyncData_Player.Keys.VictoryChestsInventory))
		{
			var chest = new SaveData_VictoryChest();
			chest.Import(chestSync);
			m_victoryChests.Add(chest);
		}
		eventsData = new List<SaveData_Event>();
		foreach (GGSyncObject eventSync in GGSyncUtils.TryDeserializeSyncObjectList<GGSyncObject>(syncData, (int)SyncData_Player.Keys.EventsData))
		{
			var eventData = new SaveData_Event();
			eventData.Import(eventSync);
			eventsData.Add(eventData);
		}
		GGSyncObject questSync;
		m_dailyQuestData = null;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.DailyQuestData, out questSync))
		{
			m_dailyQuestData = new SaveData_DailyQuest();
			m_dailyQuestData.Import(questSync);
		}
	}

	#endregion

	#region IBinarySerialization

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);
		for (int i = 0; i < s_currencies.Length; ++i)
		{
			w.Write(m_amounts[i]);
			w.Write(m_caps[i]);
		}
		w.Write(eventCurrencyValue);
		w.Write(HasReceivedFreeTimeBoost);
		w.Write(eventsData == null ? 0 : eventsData.Count);
		if (eventsData != null)
		{
			foreach (SaveData_Event eventData in eventsData)
				eventData.Write(w);
		}
		w.Write(m_dailyQuestData != null);
		if (m_dailyQuestData != null)
			m_dailyQuestData.Write(w);
		w.Write(m_savedInLevelID ?? string.Empty);
		w.Write(m_mostRecentHomeID ?? string.Empty);
		w.Write(m_nextEnergyTimestamp);
		w.Write(m_shopData != null);
		if (m_shopData != null)
			m_shopData.Write(w);
		w.Write(m_timeOfLastDailyChest);
		w.Write(m_totalDailyChestsReceived);
		w.Write(m_victoryChests.Count);
		foreach (SaveData_VictoryChest chest in m_victoryChests)
			chest.Write(w);
	}

	public void Read(GGBinaryReader r)
	{
		int formatRead = r.Read<int>();
		if (formatRead >= 1)
		{
			for (int i = 0; i < s_currencies.Length; ++i)
			{
				m_amounts[i] = r.Read<int>();
				m_caps[i] = r.Read<int>();
			}
			eventCurrencyValue = r.Read<int>();
			HasReceivedFreeTimeBoost = r.Read<bool>();
			int eventCount = r.Read<int>();
			eventsData = new List<SaveData_Event>(eventCount);
			for (int i = 0; i < eventCount; ++i)
				eventsData.Add(new SaveData_Event(r));
			if (r.Read<bool>())
				m_dailyQuestData = new SaveData_DailyQuest(r);
			m_savedInLevelID = r.Read<string>();
			m_mostRecentHomeID = r.Read<string>();
			m_nextEnergyTimestamp = r.Read<ulong>();
			if (r.Read<bool>())
				m_shopData = new SaveData_Shop(r);
			m_timeOfLastDailyChest = r.Read<ulong>();
			m_totalDailyChestsReceived = r.Read<int>();
			int chestCount = r.Read<int>();
			m_victoryChests = new List<SaveData_VictoryChest>(chestCount);
			for (int i = 0; i < chestCount; ++i)
				m_victoryChests.Add(new SaveData_VictoryChest(r));
		}
	}

	#endregion
}
