/*
 * Builds and shows a drop-rate popup for the loot source picked by Type. ShowLootInfo calls
 * SetData to fill _header and _body, then stacks a scrollable one-button popup with them. SetData
 * covers two mystery items, three victory chests (through SetObject) and four gacha tiers. GENERIC
 * leaves whatever an outside SetObject call stored. Item percentages come either from each
 * weight's share of the total weight or, for loot tables, from drop chances chained in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_LootInfoButton : MonoBehaviour
{
	public LootInfoType Type;

	private string _header;
	private string _body;
	
	private void Start()
	{
		// The button only shows when loot box info is enabled globally; gacha types can hide it
		// again in SetData.
		gameObject.SetActive(MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED);
	}
	
	private void SetData()
	{
		{
			if (Type == LootInfoType.KALA_MYSTERY_ITEM)
			{
				_header = LocalizationManager.GetTermTranslation("Dialogs/Smart_Timed_Shop_Kala_Mystery_Item_Label");
				_body = GetKalaMysteryItemLootInfo();
				return;
			}

			if (Type == LootInfoType.EGG_BANK_MYSTERY_ITEM)
			{
				_header = MatchObjectDefinition.Definitions["EggBankMystery"].Name;
				_body = GetEggBankMysteryItemLootInfo();
				return;
			}

			if (Type == LootInfoType.VICTORY_CHEST_1)
			{
				// Victory chest types 1 to 3 map to inventory slots 0 to 2 and show that chest's
				// tap loot.
				var prefabName = VictoryChestManager.chestsInventory[0].m_chestPrefabName;
				var matchObjectDef = MatchObjectDefinition.Definitions[prefabName];
				SetObject(matchObjectDef);
				return;
			}

			if (Type == LootInfoType.VICTORY_CHEST_2)
			{
				var prefabName = VictoryChestManager.chestsInventory[1].m_chestPrefabName;
				var matchObjectDef = MatchObjectDefinition.Definitions[prefabName];
				SetObject(matchObjectDef);
				return;
			}

			if (Type == LootInfoType.VICTORY_CHEST_3)
			{
				var prefabName = VictoryChestManager.chestsInventory[2].m_chestPrefabName;
				var matchObjectDef = MatchObjectDefinition.Definitions[prefabName];
				SetObject(matchObjectDef);
				return;
			}

			// GENERIC set from external scripts

			if (Type == LootInfoType.GENERIC)
			{
				// Returning keeps whatever _header and _body already hold, so the popup shows
				// empty fields unless SetObject ran first.
				return;
			}

			LiveEventGachaTierRO gachaTier;

			switch (Type)
			{
				case LootInfoType.GACHA_SMALL:
					gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["small"];
					break;
				
				case LootInfoType.GACHA_MEDIUM:
					gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["medium"];
					break;
				
				case LootInfoType.GACHA_LARGE:
					gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["large"];
					break;
				
				case LootInfoType.GACHA_EXTRA_LARGE:
					gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["extra_large"];
					break;
				
				default:
					// Any type without a case here throws, so a new LootInfoType needs a branch
					// above or here.
					throw new ArgumentOutOfRangeException();
			}

			// A tier with no cost hides the button, yet its text is still filled.
			gameObject.SetActive(MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED && gachaTier.Cost > 0);

			var gachaObjectDef = MatchObjectDefinition.Definitions[gachaTier.PrefabName];
			_header = gachaObjectDef.Name;
			_body = GetGachaLootInfo(gachaTier);
			return;
		}
	}
	
	public void SetObject(MatchObjectDefinition def)
	{
		_header = def.Name;
		_body = GetObjectLootInfo(def);
	}

	public void ShowLootInfo()
	{
		SetData();

		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Scrollable1Button(_header, _body), PopupAdditionMode.STACK);
	}

	/// <summary>
	/// Lists the guaranteed event-point range and item count, then each item's chance of appearing
	/// at least once. With p as the item's weight share and n as the mean of MinRewards and
	/// MaxRewards, that chance is 1 − (1 − p)^n. Example: weight 10 of 40 gives p = 0.25; with 3 to
	/// 5 rewards n = 4, so 1 − 0.75^4 ≈ 68.4%.
	/// </summary>
	private static string GetGachaLootInfo(LiveEventGachaTierRO gachaTier)
	{
		string loot_range = gachaTier.MinResource + "-" + gachaTier.MaxResource;

		List<string> result = new List<string>
		{
			ScriptLocalization.Script.LootDropRates_GuaranteedReward,
			string.Format(ScriptLocalization.Script.LootDropRates_GachaEventPoints, loot_range),
			string.Format(ScriptLocalization.Script.LootDropRates_GachaItems, 5)
		};

		// If every weight is zero, p becomes NaN and the percentages print as NaN.
		int total_weight = gachaTier.Items.Sum(item => item.Weight);
		
		foreach (var entry in gachaTier.Items)
		{
			float p = (float) entry.Weight / (float) total_weight;
			float p_ave = ((float)gachaTier.MinRewards + (float)gachaTier.MaxRewards) / 2;
			double p_all = 1 - Math.Pow(1.0f - p, p_ave);

			var item = MatchObjectDefinition.Definitions[entry.RewardId];
			result.Add(string.Format("{0:0.0}% {1} {2}", p_all * 100, item.Name, item.GetVisibleLevelTextShortParenthetical()));
		}

		return string.Join("\n", result.ToArray());
	}

	/// <summary>
	/// Two passes: the first sums the weights, the second prints each entry's share plus its sale
	/// limit range. Example: weights 1 and 3 print 25.0% and 75.0%.
	/// </summary>
	private static string GetKalaMysteryItemLootInfo()
	{
		List<string> result = new List<string>
		{
			ScriptLocalization.Script.LootDropRates_SharedMysteryItemBody
		};

		int total_weight = 0;
		
		foreach (var entry in Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions)
		{
			total_weight += entry.Weight;
		}
		
		foreach (var entry in Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions)
		{
			float p = (float) entry.Weight / (float) total_weight;
			var item = entry.ObjectDef;
			var item_limit = entry.SaleLimitRange.ToReadableString();
			result.Add(string.Format("{0:0.0}% {1} {2} ({3}x)", p * 100, item.Name, item.GetVisibleLevelTextShortParenthetical(), item_limit));
		}

		return string.Join("\n", result.ToArray());
	}
	
	/// <summary>
	/// Same share calculation as the Kala list, but over the egg bank mystery loot, with each
	/// entry's drop count range.
	/// </summary>
	private static string GetEggBankMysteryItemLootInfo()
	{
		List<string> result = new List<string>
		{
			ScriptLocalization.Script.LootDropRates_SharedMysteryItemBody
		};

		int total_weight = GGEggBankItemDropManager.MysteryEggLoots.Sum(data => data.weight);

		foreach (var entry in GGEggBankItemDropManager.MysteryEggLoots) {
			float p = ((float) entry.weight) / (float) total_weight;
			var item = MatchObjectDefinition.Definitions[entry.prefabId];
			var probabilityRange = entry.rangeDrop.ToReadableString();
			result.Add($"{p * 100:0.0}% {item.Name} {item.GetVisibleLevelTextShortParenthetical()} ({probabilityRange}x)");
		}

		return string.Join("\n", result.ToArray());
	}

	/// <summary>
	/// Returns an empty body for objects with no tap behavior. Otherwise it lists these in order:
	/// the tap count (only when more than one tap is possible), the guaranteed loot list, the
	/// create-on-tap table, and the two bonus tables. Every table starts from base probability 1,
	/// so BonusLoot_2 percentages leave out BonusLoot_2_Chance, which is shown in its heading.
	/// </summary>
	private static string GetObjectLootInfo(MatchObjectDefinition def)
	{
		List<string> result = new List<string>();

		OnTapBehaviorDefinition tapBehavior = def.TapBehavior;
		if (tapBehavior == null)
		{
			return string.Empty;
		}

		if (def.NumTaps.Max > 1)
		{
			result.Add(string.Format(ScriptLocalization.Script.LootDropRates_TapCount, def.NumTaps.ToReadableString()));
		}

		if (tapBehavior.BonusLootList != null)
		{
			result.Add(ScriptLocalization.Script.LootDropRates_GuaranteedReward);
			AddLootList(tapBehavior.BonusLootList, result);
		}

		if(tapBehavior.CreateOnTap != null)
		{
			result.Add(string.Format(ScriptLocalization.Script.LootDropRates_General_Body1, tapBehavior.CreationCount_Range.ToReadableString()));
			AddLootTable(tapBehavior.CreateOnTap, result, 1.0f);
		}
		
		if (tapBehavior.BonusLoot != null)
		{
			result.Add(string.Format(ScriptLocalization.Script.LootDropRates_General_Body1, tapBehavior.BonusLootCount_Range.ToReadableString()));
			AddLootTable(tapBehavior.BonusLoot, result, 1.0f);
		}

		if (tapBehavior.BonusLoot_2 != null)
		{
			result.Add(string.Format(ScriptLocalization.Script.LootDropRates_General_Body2, tapBehavior.BonusLoot_2_Chance, tapBehavior.BonusLoot_2_CountRange.ToReadableString()));
			AddLootTable(tapBehavior.BonusLoot_2, result, 1.0f);
		}
		
		return string.Join("\n", result.ToArray());
	}

	private static void AddLootList(LootListDefinition loot, ICollection<string> result)
	{
		foreach (var itemAmountPair in loot.Items)
		{
			result.Add(string.Format("{0} ({1}x)", MatchObjectDefinition.Definitions[itemAmountPair.ItemID].Name, itemAmountPair.Count));
		}
	}
	
	/// <summary>
	/// Entries are tried in order, and each one is reached only if all earlier ones failed. So p is
	/// its chance times what remains times the base. Example: chances 0.5 and 0.5 give 50% and 25%.
	/// Sub-tables are recursed with p as their base, so nested chances multiply.
	/// </summary>
	private static void AddLootTable(LootTable loot, ICollection<string> result, float baseProbability)
	{
		float remainingProbability = 1.0f;

		foreach (var lootItemChance in loot.GetAllLootPairs())
		{
			float p = lootItemChance.DropChanceModifiedByABTest * remainingProbability * baseProbability;
			// Updated after p is taken, so each entry's own chance only reduces the entries after
			// it.
			remainingProbability *= 1.0f - lootItemChance.DropChanceModifiedByABTest;

			if (lootItemChance.m_subLootTable != null)
			{
				AddLootTable(lootItemChance.m_subLootTable, result, p);
			}
			else
			{
				var item = MatchObjectDefinition.Definitions[lootItemChance.m_objectDefinitionID];
				result.Add(string.Format("{0:0.0}% {1} {2}", p * 100, item.Name, item.GetVisibleLevelTextShortParenthetical()));
			}
		}
	}
}
