/*
 * Keeps daily quest progress: counters, feature flags, the last refresh time as a long, the
 * previous quest id and, when a quest is active, its request, reward and bonus details. All three
 * serialisers gate the ten quest fields on hasActiveQuest, so an inactive quest's fields are
 * neither stored nor overwritten on load. Export marks its output with key -1, and Import converts
 * lastRefreshTime when that key is missing.
 */
using BrataRen.MergeDragons;

using System;

// sync data

public class SyncData_DailyQuest : GGSyncObject
{
	public enum Keys
	{
		NumOfTimesPlayerEnteredCamp,
		NumOfQuestsCompleted,
		IsEnabled,
		HasFeature,
		PlayerHasLookedAtQuest,
		LastRefreshTime,
		PreviousQuestId,
		HasActiveQuest,
		QuestId,
		QuestTextKey,
		RequestedItemId,
		RequestedItemCount,
		CollectedItemCount,
		RewardedItemId,
		RewardItemCount,
		BonusChance,
		BonusItemId,
		BonusItemCount
	}
}

// save data
public class SaveData_DailyQuest : ISyncObject
{
	public const int Format = 1;

	public int numOfTimesPlayerEnteredCamp;	
	public int numOfQuestsCompleted;
	public bool isEnabled;
	public bool hasFeature;
	public bool playerHasLookedAtQuest;
	/// <summary>
	/// Stored as a raw long; Import treats it as a Windows file time when converting data without
	/// the -1 key.
	/// </summary>
	public long lastRefreshTime; 
	public string previousQuestId;

	public bool hasActiveQuest;
	public string questId;
	public string questTextKey;
	public string requestedItemId;
	public int requestedItemCount;
	public int collectedItemCount;
	public string rewardedItemId;
	public int rewardItemCount;
	public float bonusChance;
	public string bonusItemId;
	public int bonusItemCount;


	public SaveData_DailyQuest() { }

	public SaveData_DailyQuest(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_DailyQuest(SyncData_DailyQuest syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		SyncData_DailyQuest ret = new SyncData_DailyQuest();
		ret.SetValue(-1, Format); // ignored savedata

		ret.SetValue(SyncData_DailyQuest.Keys.NumOfTimesPlayerEnteredCamp, numOfTimesPlayerEnteredCamp);
		ret.SetValue(SyncData_DailyQuest.Keys.NumOfQuestsCompleted, numOfQuestsCompleted);
		ret.SetValue(SyncData_DailyQuest.Keys.IsEnabled, isEnabled);
		ret.SetValue(SyncData_DailyQuest.Keys.HasFeature, hasFeature);
		ret.SetValue(SyncData_DailyQuest.Keys.PlayerHasLookedAtQuest, playerHasLookedAtQuest);
		// Sent as decimal text; Import reads it back with GetLong.
		ret.SetValue(SyncData_DailyQuest.Keys.LastRefreshTime, lastRefreshTime.ToString());
		ret.SetValue(SyncData_DailyQuest.Keys.PreviousQuestId, previousQuestId);

		ret.SetValue(SyncData_DailyQuest.Keys.HasActiveQuest, hasActiveQuest);
		// Inactive quests omit these ten keys; Import skips them on the same flag, leaving
		// whatever values the object held.
		if (hasActiveQuest)
		{
			ret.SetValue(SyncData_DailyQuest.Keys.QuestId, questId);
			ret.SetValue(SyncData_DailyQuest.Keys.QuestTextKey, questTextKey);
			ret.SetValue(SyncData_DailyQuest.Keys.RequestedItemId, requestedItemId);
			ret.SetValue(SyncData_DailyQuest.Keys.RequestedItemCount, requestedItemCount);
			ret.SetValue(SyncData_DailyQuest.Keys.CollectedItemCount, collectedItemCount);
			ret.SetValue(SyncData_DailyQuest.Keys.RewardedItemId, rewardedItemId);
			ret.SetValue(SyncData_DailyQuest.Keys.RewardItemCount, rewardItemCount);
			ret.SetValue(SyncData_DailyQuest.Keys.BonusChance, bonusChance);
			ret.SetValue(SyncData_DailyQuest.Keys.BonusItemId, bonusItemId);
			ret.SetValue(SyncData_DailyQuest.Keys.BonusItemCount, bonusItemCount);
		}

		return ret;
	}

	public void Import(GGSyncObject syncData)
	{
		numOfTimesPlayerEnteredCamp = syncData.GetInt(SyncData_DailyQuest.Keys.NumOfTimesPlayerEnteredCamp);
		numOfQuestsCompleted = syncData.GetInt(SyncData_DailyQuest.Keys.NumOfQuestsCompleted);
		isEnabled = syncData.GetBool(SyncData_DailyQuest.Keys.IsEnabled);
		hasFeature = syncData.GetBool(SyncData_DailyQuest.Keys.HasFeature);
		playerHasLookedAtQuest = syncData.GetBool(SyncData_DailyQuest.Keys.PlayerHasLookedAtQuest); 
		lastRefreshTime = syncData.GetLong(SyncData_DailyQuest.Keys.LastRefreshTime);
		previousQuestId = syncData.GetString(SyncData_DailyQuest.Keys.PreviousQuestId);

		hasActiveQuest = syncData.GetBool(SyncData_DailyQuest.Keys.HasActiveQuest);
		if (hasActiveQuest)
		{
			questId = syncData.GetString(SyncData_DailyQuest.Keys.QuestId);
			questTextKey = syncData.GetString(SyncData_DailyQuest.Keys.QuestTextKey);
			requestedItemId = syncData.GetString(SyncData_DailyQuest.Keys.RequestedItemId);
			requestedItemCount = syncData.GetInt(SyncData_DailyQuest.Keys.RequestedItemCount);
			collectedItemCount = syncData.GetInt(SyncData_DailyQuest.Keys.CollectedItemCount);
			rewardedItemId = syncData.GetString(SyncData_DailyQuest.Keys.RewardedItemId);
			rewardItemCount = syncData.GetInt(SyncData_DailyQuest.Keys.RewardItemCount);
			bonusChance = syncData.GetFloat(SyncData_DailyQuest.Keys.BonusChance);
			bonusItemId = syncData.GetString(SyncData_DailyQuest.Keys.BonusItemId);
			bonusItemCount = syncData.GetInt(SyncData_DailyQuest.Keys.BonusItemCount);
		}

		// Export adds key -1, so data lacking it takes the other path: its lastRefreshTime is read
		// as a file time with FromFileTime and turned back into a UTC file-time long with
		// ToFileTimeUtc.
		var isLocal = syncData.HasKey(-1);
		if (!isLocal)
		{
			lastRefreshTime = DateTime.FromFileTime(lastRefreshTime).ToFileTimeUtc();
		}
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);

		w.Write(numOfTimesPlayerEnteredCamp); 
		w.Write(numOfQuestsCompleted);
		w.Write(isEnabled);
		w.Write(hasFeature);
		w.Write(playerHasLookedAtQuest);
		w.Write(lastRefreshTime);
		w.Write(previousQuestId);

		// The flag goes out before the quest block so Read knows whether the next ten values
		// exist; false makes the record end right after it.
		w.Write(hasActiveQuest);
		if (hasActiveQuest)
		{
			w.Write(questId);
			w.Write(questTextKey);
			w.Write(requestedItemId);
			w.Write(requestedItemCount);
			w.Write(collectedItemCount);
			w.Write(rewardedItemId);
			w.Write(rewardItemCount);
			w.Write(bonusChance);
			w.Write(bonusItemId);
			w.Write(bonusItemCount);
		}
	}

		public void Read(GGBinaryReader r)
	{
		// The version is read to step past it; every field then follows in exactly the order Write
		// emits, with no branch on the number.
		int version = r.Read<int>();

		numOfTimesPlayerEnteredCamp = r.Read<int>();
		numOfQuestsCompleted = r.Read<int>();
		isEnabled = r.Read<bool>();
		hasFeature = r.Read<bool>();
		playerHasLookedAtQuest = r.Read<bool>();
		// Read as the raw long Write stored, with no time-zone conversion on the binary path.
		lastRefreshTime = r.Read<long>();
		previousQuestId = r.Read<string>();

		hasActiveQuest = r.Read<bool>();
		// Must mirror Write's ten values and their types in order, or each later read would take
		// bytes meant for another field.
		if (hasActiveQuest)
		{ 
			questId = r.Read<string>();
			questTextKey = r.Read<string>();
			requestedItemId = r.Read<string>();
			requestedItemCount = r.Read<int>();
			collectedItemCount = r.Read<int>();
			rewardedItemId = r.Read<string>();
			rewardItemCount = r.Read<int>();
			bonusChance = r.Read<float>(); 
			bonusItemId = r.Read<string>();
			bonusItemCount = r.Read<int>();
		}
	}
}
