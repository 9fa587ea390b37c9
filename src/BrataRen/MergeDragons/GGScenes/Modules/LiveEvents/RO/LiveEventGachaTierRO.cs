/*
 * Settings for one gacha tier: its prefab, its cost, resource and reward count ranges, and the
 * weighted item entries.
 */
namespace BrataRen.MergeDragons
{
    public class LiveEventGachaTierRO
    {
        public string PrefabName { get; set; }
        public int Cost { get; set; }
        public int MinResource { get; set; }
        public int MaxResource { get; set; }
        public int MinRewards { get; set; }
        public int MaxRewards { get; set; }
        /// <summary>
        /// A public field, not a property, unlike the members above, and it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        public LiveEventGachaEntryRO[] Items;

        public LiveEventGachaTierRO() { }

        public LiveEventGachaTierRO(string i_prefabName, int i_cost, int i_minResource, int i_maxResource, int i_minRewards, int i_maxRewards, LiveEventGachaEntryRO[] i_items) {
            this.PrefabName = i_prefabName;
            this.Cost = i_cost;
            this.MinResource = i_minResource;
            this.MaxResource = i_maxResource;
            this.MinRewards = i_minRewards;
            this.MaxRewards = i_maxRewards;
            this.Items = i_items;
        }
    }
}
