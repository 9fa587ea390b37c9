/*
 * Fills a four-tier gacha dialog (small, medium, large, extra large) and buys a tier when its
 * button is clicked. InitFromDefinition sets the title and chance text and loads the event atlas
 * for the currency icons. It then gathers every tier prefab and reward id and loads them in one
 * async batch. The batch callback writes costs, tier item icons, point figures and up to two
 * possible-reward icons per tier. Points and reward lists come from a tier's explicit values when
 * present, otherwise from the tap behaviour loot of the tier's item. Update keeps the small cost
 * at 0 while a free gacha is available, and each buy button hides the dialog before purchasing.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Goals;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class Component_NGUI_Gacha : MonoBehaviour, IModalDialog
{
    /// <summary>
    /// Cached in Awake, and fetched again by Hide if it is still unset.
    /// </summary>
    Component_NGUI_UITransition _transition;

    public UILabel TitlePopup;

    public UILabel resourceRewardCountLabel_Small;
    public UILabel resourceRewardCountLabel_Medium;
    public UILabel resourceRewardCountLabel_Large;
    public UILabel resourceRewardCountLabel_ExtraLarge;

    public UILabel costLabel_Small;
    public UILabel costLabel_Medium;
    public UILabel costLabel_Large;
    public UILabel costLabel_ExtraLarge;

    public UISprite[] resourceIcons;

    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Small;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Medium;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Large;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_ExtraLarge;

    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Small;
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Medium;
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Large;
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_ExtraLarge;

    public UILabel ChanceLabel;


    /// <summary>
    /// Set by the batch-load callback; until that runs it stays 0, so the small cost reads "0"
    /// either way.
    /// </summary>
    private int smallGachaCost;

    private void Awake()
    {
        _transition = GetComponent<Component_NGUI_UITransition>();
    }

    void Update()
    {
        // Runs every frame, so it overrides the small cost written during initialisation.
        if (GGGachaManager.IsGachaFree())
        {
            costLabel_Small.text = "0";
        }
        else
        {
            costLabel_Small.text = smallGachaCost.ToString();
        }
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var gachaDefinition = GGGachaManager.GetGachaDefinition();

        // Without a gacha definition the dialog is left unfilled.
        if (gachaDefinition == null)
            return;

        GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
        TitlePopup.text = string.Format(I2.Loc.ScriptLocalization.Script.Thanksgiving_Event_Gacha_Title, currentEvent.EventName);

        ChanceLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.XChances, 5);

        string atlasName = currentEvent.GetEventAtlasName();

        if (!string.IsNullOrEmpty(atlasName))
        {
            PrefabDB.GetPrefabAsync<GameObject>(atlasName, (atlasObj) =>
            {
                if (atlasObj != null)
                {
                    foreach (var icon in resourceIcons)
                    {
                        if (icon != null)
                        {
                            icon.atlas = atlasObj.GetComponent<UIAtlas>();
                            // Reads the current event again when the callback runs, not the
                            // currentEvent captured earlier.
                            icon.spriteName = GGEventManager.GetCurrentEvent().GetEventResourceIconSpriteName();
                        }
                    }
                }
            });
        }

        // Each prefab name and reward id is added only once, so the batch load gets no duplicates.
        List<string> prefabNames = new List<string>();
        foreach (var gachaTier in gachaDefinition.GachaTierMap)
        {
            if (!prefabNames.Contains(gachaTier.Value.PrefabName))
            {
                prefabNames.Add(gachaTier.Value.PrefabName);
            }
            if (gachaTier.Value.Items != null)
            {
                foreach (var gachaEntry in gachaTier.Value.Items)
                {
                    if (!prefabNames.Contains(gachaEntry.RewardId))
                    {
                        prefabNames.Add(gachaEntry.RewardId);
                    }
                }
            }
        }

        PrefabDB.GetPrefabsAsync<GameObject>(prefabNames, (assets) => {

            // Reads these four keys directly, so the map is expected to hold small, medium, large
            // and extra_large.
            LiveEventGachaTierRO smallGacha = gachaDefinition.GachaTierMap["small"];
            LiveEventGachaTierRO mediumGacha = gachaDefinition.GachaTierMap["medium"];
            LiveEventGachaTierRO largeGacha = gachaDefinition.GachaTierMap["large"];
            LiveEventGachaTierRO extraLargeGacha = gachaDefinition.GachaTierMap["extra_large"];

            // An extra large tier with no explicit item list hides the parent of the chance label.
            if (extraLargeGacha.Items == null)
            {
                ChanceLabel.transform.parent.gameObject.SetActive(false);
            }

            costLabel_Small.text = smallGacha.Cost.ToString();
            costLabel_Medium.text = mediumGacha.Cost.ToString();
            costLabel_Large.text = largeGacha.Cost.ToString();
            costLabel_ExtraLarge.text = extraLargeGacha.Cost.ToString();

            // Kept for Update, which rewrites the small cost each frame.
            smallGachaCost = smallGacha.Cost;

            // Each tier icon uses the PrefabName of the definition found under the tier's
            // PrefabName.
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[smallGacha.PrefabName].PrefabName, gachaItemIcon_Small);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[mediumGacha.PrefabName].PrefabName, gachaItemIcon_Medium);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[largeGacha.PrefabName].PrefabName, gachaItemIcon_Large);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[extraLargeGacha.PrefabName].PrefabName, gachaItemIcon_ExtraLarge);

            // Small and medium show a minimum as "N+", while large and extra large show a
            // "min-max" range such as "40-120".
            resourceRewardCountLabel_Small.text = string.Format("{0}+", GetRewardPoints(smallGacha));
            resourceRewardCountLabel_Medium.text = string.Format("{0}+", GetRewardPoints(mediumGacha));
            resourceRewardCountLabel_Large.text = string.Format("{0}-{1}", GetRewardPoints(largeGacha), GetRewardPoints(largeGacha, true));
            resourceRewardCountLabel_ExtraLarge.text = string.Format("{0}-{1}", GetRewardPoints(extraLargeGacha), GetRewardPoints(extraLargeGacha, true));

            // Each loop fills one icon slot per name returned, up to two, so each icon array needs
            // that many slots.
            int i = 0;
            foreach (var name in GetRewardPrefabNames(smallGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(name, possibleRewardIcons_Small[i++]);
            }
            i = 0;
            foreach (var name in GetRewardPrefabNames(mediumGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(name, possibleRewardIcons_Medium[i++]);
            }
            i = 0;
            foreach (var name in GetRewardPrefabNames(largeGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(name, possibleRewardIcons_Large[i++]);
            }
            i = 0;
            foreach (var name in GetRewardPrefabNames(extraLargeGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(name, possibleRewardIcons_ExtraLarge[i++]);
            }
        });
    }

    static IEnumerable<string> GetRewardPrefabNames(LiveEventGachaTierRO gacha, int limit)
    {
        // An explicit item list takes priority, and its first limit reward ids are used in listed
        // order.
        if (gacha.Items != null)
            return gacha.Items.Select(i => i.RewardId).Take(limit);

        // derive from loot table
        var def = MatchObjectDefinition.Definitions[gacha.PrefabName]?.TapBehavior;
        // A missing definition or tap behaviour leaves nothing to derive, so no icons are shown.
        if (def == null)
            return new string[0];

        // Collects every prefab the tap behaviour can produce and maps each to its definition.
        var prefabs = def.ScrapePrefabNames().Select(n => MatchObjectDefinition.Definitions[n]);
        // Keeps only items whose Activate reward value is 0, so items that earn event points are
        // left out of the preview.
        var items = prefabs.Where(d => GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, d) == 0).ToList();

        // Sorts by category, highest first, then by TakeHomeCost, highest first; a nest comes
        // before any egg, and of two dragons the one with higher cost comes first.
        items.Sort((e1, e2) =>
        {
            int c = GetCategoryValue(e2) - GetCategoryValue(e1);
            // Sign turns the cost difference into -1, 0 or 1 for the comparer.
            return c == 0 ? Math.Sign(e2.TakeHomeCost - e1.TakeHomeCost) : c;
        });

        return items.Select(d => d.PrefabName).Take(limit);
    }

    static int GetCategoryValue(MatchObjectDefinition def)
    {
        // The checks run in order, so an item in several categories gets the highest value.
        if (def.HasCategory(CategoryID.Dragons)) return 3;
        if (def.HasCategory(CategoryID.Nests)) return 2;
        if (def.HasCategory(CategoryID.Eggs)) return 1;
        return 0;
    }

    static int EvaluateRange(RangeI value, bool max)
    {
        return max ? value.Max : value.Min;
    }

    /// <summary>
    /// Estimate point value from drops
    /// </summary>
    static int GetRewardPoints(LiveEventGachaTierRO gacha, bool max = false)
    {
        // direct
        var direct = max ? gacha.MaxResource : gacha.MinResource;
        // A positive tier value is used as is; 0 or less falls through to the estimate from loot.
        if (direct > 0)
            return direct;

        // derived
        var def = MatchObjectDefinition.Definitions[gacha.PrefabName]?.TapBehavior;
        if (def == null)
            return 0;

        // Points are tap loot × creation count, plus bonus loot × bonus count, plus bonus list
        // points, each taking min or max; a loot item worth 10 per tap with 2 taps, created 3
        // times, gives 60.
        return GetRewardForLootTable(def.CreateOnTap, max) * EvaluateRange(def.CreationCount_Range, max)
            + GetRewardForLootTable(def.BonusLoot, max) * EvaluateRange(def.BonusLootCount_Range, max)
            + GetRewardForLootList(def.BonusLootList, max);
    }

    static int GetRewardForLootTable(LootTable lt, bool max)
    {
        if (lt == null)
            return 0;
        // Only the table's default loot prefab counts, valued as its Activate reward times its min
        // or max tap count.
        var prefab = lt.GetDefaultLootPrefab();
        var def = MatchObjectDefinition.Definitions[prefab];
        return GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, def) * EvaluateRange(def.NumTaps, max);
    }

    static int GetRewardForLootList(LootListDefinition ll, bool max)
    {
        if (ll == null)
            return 0;

        int sum = 0;
        foreach (var lootPair in ll.Items)
        {
            var def = MatchObjectDefinition.Definitions[lootPair.ItemID];
            // Each entry adds reward × taps × Count; 5 points, 4 taps and a count of 2 add 40.
            sum += GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, def) * EvaluateRange(def.NumTaps, max) * lootPair.Count;
        }
        return sum;
    }

    public void OnSmallGachaClicked()
    {
        // The dialog hides before the purchase attempt, whatever its outcome.
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Small, OnPurchase);
    }

    public void OnMediumGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Medium, OnPurchase);
    }

    public void OnLargeGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Large, OnPurchase);
    }

    public void OnExtraLargeGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.ExtraLarge, OnPurchase);
    }

    private void OnPurchase(bool success)
    {

    }

    public void Hide()
    {
        // Covers a call that arrives before Awake has cached the transition.
        if (_transition == null)
        {
            _transition = GetComponent<Component_NGUI_UITransition>();
        }

        _transition.Hide();
    }
}
