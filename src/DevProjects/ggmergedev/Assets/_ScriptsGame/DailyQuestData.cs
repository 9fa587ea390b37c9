/*
 * Daily quest definitions are read from spreadsheet rows into DailyQuestData. An active quest is
 * rolled from one definition by DailyQuestActiveInfo, which draws a requested count from the
 * definition's range and picks one item from each loot table. DailyQuest holds the player's quest
 * progress and the current active quest. It converts to and from a flat SaveData_DailyQuest in
 * which hasActiveQuest marks whether the quest fields hold data. Random rolls and percent scaling
 * happen only when a quest is first rolled, so loading a save restores the same quest unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class DailyQuestData
    {
        public string questId;                  // Quest Id
        public RangeI levelRange;               // Level Range
        public Int32 weight;                    // Weight
        public string requestedItemId;          // Requested Item Id
        public RangeI requestItemCount;         // Requested Amount Range
        public string rewardLootID;             // Reward Loot Id
        public LootTable rewardLootTable;       // Reward Loot Table
        public Int32 rewardItemCount;           // Reward Amount
        public float bonusChance;               // Bonus chance
        public string bonusLootID;              // bonus Reward Id
        public LootTable bonusLootTable;        // Bonus Reward Table
        public Int32 bonusItemCount;            // Bonus Amount

        /// <summary>
        /// Columns are read by their header text. Both loot tables are resolved here from their ids
        /// through Globals.TryGetLoot, so rolling a quest later needs no lookup.
        /// </summary>
        public DailyQuestData( ExcelRow excelRow )
        {
            this.questId            = ( string )excelRow["Quest ID"];
            this.levelRange         = ( RangeI )excelRow["Level Range"];
            this.weight             = ( Int32 )excelRow["Weight"];
            this.requestedItemId    = ( string )excelRow["Requested Item ID"];
            this.requestItemCount   = ( RangeI )excelRow["Requested Amount Range"];
            this.rewardLootID       = ( string )excelRow["Reward 1 ID"];
            this.rewardLootTable    = Globals.TryGetLoot( this.rewardLootID );
            this.rewardItemCount    = ( int )excelRow["Reward 1 Amount"];
            this.bonusChance        = ( float )excelRow["Bonus Chance"];
            this.bonusLootID        = ( string )excelRow["Bonus Reward ID"];
            this.bonusLootTable     = Globals.TryGetLoot( this.bonusLootID );
            this.bonusItemCount     = ( int )excelRow["Bonus Reward Amount"];
        }
    }

    public class DailyQuestActiveInfo
    {
        public string questId;
        public string questTextKey;
        public string requestedItemId;
        public Int32 requestedItemCount;
        public Int32 collectedItemCount;
        public string rewardedItemId;
        public Int32 rewardItemCount;
        public float bonusChance;
        public string bonusItemId;
        public Int32 bonusItemCount;

        /// <summary>
        /// Rolls a fresh quest, so two quests built from the same data can differ in requested
        /// count and reward items. collectedItemCount is left at 0.
        /// </summary>
        public DailyQuestActiveInfo( DailyQuestData data, string questTextKey )
        {
            this.questTextKey = questTextKey;
            this.questId = data.questId;
            this.requestedItemId = data.requestedItemId;
            // The amount the player must hand in is drawn once here from the definition's range
            // and then fixed for this quest.
            this.requestedItemCount = data.requestItemCount.Random();
            this.rewardedItemId = this.GetRandomLootItem( data.rewardLootTable );
            this.rewardItemCount = data.rewardItemCount;
            // The sheet gives a fraction, which is stored here as a percentage, e.g. 0.25 becomes
            // 25. The save keeps this scaled value, and the restore constructor copies it back as
            // is, so it is scaled only once.
            this.bonusChance = data.bonusChance * 100.0f;
            this.bonusItemId = this.GetRandomLootItem( data.bonusLootTable );
            this.bonusItemCount = data.bonusItemCount;
        }

        /// <summary>
        /// Rebuilds a quest already in progress, keeping its rolled values and collectedItemCount
        /// without rolling again.
        /// </summary>
        public DailyQuestActiveInfo( SaveData_DailyQuest saveData )
        {
            this.questId = saveData.questId;
            this.questTextKey = saveData.questTextKey;
            this.requestedItemId = saveData.requestedItemId;
            this.requestedItemCount = saveData.requestedItemCount;
            this.collectedItemCount = saveData.collectedItemCount;
            this.rewardedItemId = saveData.rewardedItemId;
            this.rewardItemCount = saveData.rewardItemCount;
            this.bonusChance = saveData.bonusChance;
            this.bonusItemId = saveData.bonusItemId;
            this.bonusItemCount = saveData.bonusItemCount;
        }

        public override string ToString()
        {
            return string.Format( "QuestId: {0}, QuestTextKey: {1}, RequestedItemId: {2}, RequestedItemCount: {3}, CollectedItemCount: {4}, RewardedItemId: {5}, RewardItemCount: {6}, BonusChance: {7}, BonusItemId: {8}, BonusItemCount: {9}", this.questId, this.questTextKey, this.requestedItemId, this.requestedItemCount, this.collectedItemCount, this.rewardedItemId, this.rewardItemCount, this.bonusChance, this.bonusItemId, this.bonusItemCount );
        }

        private string GetRandomLootItem( LootTable lootTable )
        {
            // A missing table gives an empty item id instead of a pick.
            if( lootTable == null ) return string.Empty;
            List<string> allLoots = lootTable.GetAllLoots();
            // UnityEngine.Random.Range with ints excludes the upper bound, so the index runs from
            // 0 to Count - 1 and every entry in the list has the same chance.
            return allLoots[UnityEngine.Random.Range( 0, allLoots.Count )];
        }
    }

    public class DailyQuest
    {
        public int numOfTimesPlayerEnteredCamp;
        public int numOfQuestsCompleted;
        public bool isEnabled;
        public bool hasFeature;
        public bool playerHasLookedAtQuest;
        /// <summary>
        /// Until a refresh or a loaded save replaces it, this 1970 value stands as the last refresh
        /// time. It is also what a new save writes.
        /// </summary>
        public DateTime lastRefreshTime = new DateTime( 1970, 1, 1 );
        public DailyQuestActiveInfo activeQuestInfo;
        public string previousQuestId = string.Empty;

        // Constructor for new save
        public DailyQuest( bool hasFeature )
        {
            this.hasFeature = hasFeature;
        }

        // Constructor for existing save
        public DailyQuest( SaveData_DailyQuest saveData )
        {
            this.hasFeature = saveData.hasFeature;
            this.numOfTimesPlayerEnteredCamp = saveData.numOfTimesPlayerEnteredCamp;
            this.numOfQuestsCompleted = saveData.numOfQuestsCompleted;
            this.isEnabled = saveData.isEnabled;
            this.playerHasLookedAtQuest = saveData.playerHasLookedAtQuest;
            // The save holds the time as a Windows file-time tick count, and it comes back as a
            // UTC DateTime.
            this.lastRefreshTime = DateTime.FromFileTimeUtc( saveData.lastRefreshTime );
            this.previousQuestId = saveData.previousQuestId;

            // When the flag is false the quest fields in the save are ignored and activeQuestInfo
            // stays null.
            if( saveData.hasActiveQuest )
            {
                this.activeQuestInfo = new DailyQuestActiveInfo( saveData );
            }
        }

        public SaveData_DailyQuest GetSaveDataObject()
        {
            SaveData_DailyQuest save = new SaveData_DailyQuest();
            save.numOfTimesPlayerEnteredCamp = this.numOfTimesPlayerEnteredCamp;
            save.numOfQuestsCompleted = this.numOfQuestsCompleted;
            save.isEnabled = this.isEnabled;
            save.hasFeature = this.hasFeature;
            save.playerHasLookedAtQuest = this.playerHasLookedAtQuest;
            save.lastRefreshTime = this.lastRefreshTime.ToFileTimeUtc();
            save.previousQuestId = this.previousQuestId;

            // Without an active quest the quest fields keep the save object's defaults. The flag
            // tells the loading constructor not to read them.
            save.hasActiveQuest = this.activeQuestInfo != null;
            if( save.hasActiveQuest )
            {
                save.questId = this.activeQuestInfo.questId;
                save.questTextKey = this.activeQuestInfo.questTextKey;
                save.requestedItemId = this.activeQuestInfo.requestedItemId;
                save.requestedItemCount = this.activeQuestInfo.requestedItemCount;
                save.collectedItemCount = this.activeQuestInfo.collectedItemCount;
                save.rewardedItemId = this.activeQuestInfo.rewardedItemId;
                save.rewardItemCount = this.activeQuestInfo.rewardItemCount;
                save.bonusChance = this.activeQuestInfo.bonusChance;
                save.bonusItemId = this.activeQuestInfo.bonusItemId;
                save.bonusItemCount = this.activeQuestInfo.bonusItemCount;
            }

            return save;
        }

        public override string ToString()
        {
            return string.Format( "NumOfTimesPlayerEnteredCamp: {0}, NumOfQuestsCompleted: {1}, IsEnabled: {2}, PlayerHasLookedAtQuest: {3}, LastRefreshTime: {4}, ActiveQuestInfo: {5}, PreviousQuestId: {6}", this.numOfTimesPlayerEnteredCamp, this.numOfQuestsCompleted, this.isEnabled, this.playerHasLookedAtQuest, this.lastRefreshTime, this.activeQuestInfo, this.previousQuestId );
        }
    }
}
