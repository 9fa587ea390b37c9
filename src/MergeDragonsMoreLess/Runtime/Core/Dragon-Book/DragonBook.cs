/*
 * Keeps the dragon book: one tab per breed and one entry per living egg or dragon, indexed both by
 * breed and by GUID. The constructor restores seen and discovered breed ids from save data and
 * builds tabs through DragonBookBuilder. It then adds every object with sorting deferred, and
 * sorts once at the end. AddObj and RemoveObj keep both indexes in step, and adding a breed's
 * first item marks that breed discovered. GetSaveObj writes back only the two breed id sets, while
 * merge info is counted from the items and cached in a static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBook
    {
        /// <summary>
        /// Breed ids the player has opened; persisted through GetSaveObj and mirrored into each
        /// tab's isSeen.
        /// </summary>
        private readonly HashSet<string> seenBreeds = new HashSet<string>();
        /// <summary>
        /// Breed ids that have had at least one item added; nothing here removes an id, so
        /// discovery outlasts RemoveObj.
        /// </summary>
        private readonly HashSet<string> discoveredBreeds = new HashSet<string>();
        /// <summary>
        /// Tabs reordered in place by SortBreeds, so a caller holding the array from GetBreeds sees
        /// the new order.
        /// </summary>
        private readonly DragonBookTab[] breeds;
        /// <summary>
        /// Fixed set of breed ids given to the constructor; IsValidObj rejects objects of other
        /// breeds, which guarantees that items and GetBreed have an entry for every accepted
        /// object.
        /// </summary>
        private readonly HashSet<string> breedIds;
        private readonly Dictionary<string, List<DragonBookItem>> items;
        private readonly Dictionary<ulong, DragonBookItem> itemsByGuid;

        public DragonBook(
            DragonBreed[] breeds,
            DrawnObject[] items,
            SaveData_DragonBook saveData)
        {
            // A null saveData starts with nothing seen or discovered.
            if (saveData != null)
            {
                seenBreeds.UnionWith(saveData.seenBreeds);
                discoveredBreeds.UnionWith(saveData.discoveredBreeds);
            }
            this.items = new Dictionary<string, List<DragonBookItem>>(breeds.Length);
            this.breedIds = new HashSet<string> (breeds.Select (b => b.id));
            // The lambda runs during ToArray, so it reads the sets restored above; a repeated
            // breed id makes items.Add throw.
            this.breeds = breeds.Select(b =>
            {
                var breed = DragonBookBuilder.BuildBreed(b);
                breed.isDiscovered = discoveredBreeds.Contains(breed.breedId);
                breed.isSeen = seenBreeds.Contains(breed.breedId);
                this.items.Add(b.id, new List<DragonBookItem>());
                return breed;
            }).ToArray();
            this.itemsByGuid = new Dictionary<ulong, DragonBookItem>(items.Length);
            // Sorting per item is skipped here and done once below, after every discovery flag is
            // final.
            foreach (var item in items) AddObj(item, doSort: false);
            SortBreeds();
            foreach (var breed in this.items.Values) SortItems(breed);
        }

        public int breedCount { get { return breeds.Length; } }

        public void SetSeen(string breedId)
        {
            // An unknown id makes GetBreed return null, so the next line throws.
            var breed = GetBreed(breedId);
            breed.isSeen = true;
            seenBreeds.Add(breedId);
        }

        public DragonBookItem GetItem(ulong guid)
        {
            if(!itemsByGuid.ContainsKey (guid)) {
                return null;
            }
            return itemsByGuid[guid];
        }

        public List<DragonBookItem> GetItems(string breedId)
        {
            if (!items.ContainsKey(breedId))
            {
                // An unknown breed gets a new empty list; a known breed gets the live internal
                // list, so changing it changes the book.
                return new List<DragonBookItem>(0);
            }
            return items[breedId];
        }

        public List<DragonBookItem> GetAllItems()
        {
            return new List<DragonBookItem> (itemsByGuid.Values);
        }

        public DragonBookTab[] GetBreeds()
        {
            return breeds;
        }

        public DragonBookTab GetBreed(string breedId)
        {
            for (int a = 0; a < breeds.Length; a++)
            {
                if (breeds[a].breedId == breedId)
                {
                    return breeds[a];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for an invalid object or a GUID already present; because IsValidObj checked
        /// the breed id, both items and GetBreed find the breed below.
        /// </summary>
        public DragonBookItem AddObj(DrawnObject obj, bool doSort = true)
        {
            if (!IsValidObj(obj))
            {
                return null;
            }
            if (itemsByGuid.ContainsKey(obj.GUID))
            {
                Debug.LogWarning("Duplicate item in dragon book: " + obj.GUID + "=" + obj.Definition.Name);
                return null;
            }

            var item = DragonBookBuilder.BuildItem(obj);
            items[item.breedId].Add(item);
            itemsByGuid.Add(item.guid, item);
            if (doSort)
            {
                SortItems(items[item.breedId]);
            }
            var breed = GetBreed(item.breedId);
            // A breed's first item discovers it; with doSort the tabs are re-sorted so the breed
            // moves ahead of undiscovered ones.
            if (!breed.isDiscovered)
            {
                breed.isDiscovered = true;
                discoveredBreeds.Add(breed.breedId);
                if (doSort)
                {
                    SortBreeds();
                }
            }

            return item;
        }

        public bool RemoveObj(DrawnObject obj)
        {
            if (!IsValidObj(obj))
            {
                return false;
            }
            var item = GetItem(obj.GUID);
            if (item == null)
            {
                return false;
            }
            // Only the two indexes change; the breed stays discovered even when its last item is
            // removed.
            itemsByGuid.Remove(obj.GUID);
            items[item.breedId].Remove(item);
            return true;
        }

        public SaveData_DragonBook GetSaveObj()
        {
            var data = new SaveData_DragonBook();
            data.seenBreeds = new List<string>(seenBreeds);
            data.discoveredBreeds = new List<string>(discoveredBreeds);
            return data;
        }

        private void SortItems(List<DragonBookItem> items)
        {
            items.Sort((a, b) => a.order.CompareTo(b.order));
        }

        private void SortBreeds()
        {
            // Discovered tabs come first, then ascending order; e.g. a discovered tab of order 5
            // precedes an undiscovered tab of order 1, and discovered tabs of orders 2 and 7 keep
            // 2 first.
            Array.Sort(breeds, (a, b) =>
            {
                // first: sort "discovered" before "not-discovered"
                if (!b.isDiscovered && a.isDiscovered) return -1;
                if (b.isDiscovered && !a.isDiscovered) return 1;

                // second: sort by order property
                return a.order.CompareTo(b.order);
            });
        }

        public bool IsValidObj(DrawnObject obj)
        {
            var isValidType = obj.IsAMonster || obj.HasCategory(CategoryID.Eggs);
            var isValidState = !obj.Dead;

            return isValidType && isValidState && breedIds.Contains (obj.Definition.ChainLocID);
        }

        #region Merge info

        /// <summary>
        /// Static, so shared by every DragonBook and kept until ClearMergeInfoCache runs; adding or
        /// removing items does not change an answer already cached.
        /// </summary>
        static readonly Dictionary<string, DragonBookItem.MergeInfo> MERGE_INFO_CACHE = new Dictionary<string, DragonBookItem.MergeInfo>();

        public void ClearMergeInfoCache()
        {
            MERGE_INFO_CACHE.Clear();
        }

        public DragonBookItem.MergeInfo GetMergeInfo(string prefabName)
        {
            if (MERGE_INFO_CACHE.ContainsKey(prefabName))
            {
                return MERGE_INFO_CACHE[prefabName];
            }

            // Counts items with this prefab whose definition has a MatchRecipe: 5 or more gives
            // Merge5, 3 or 4 gives Merge3, fewer gives None; e.g. 4 matching items give Merge3.
            var retrieved = itemsByGuid.Values.ToList()
                .FindAll(i => i.prefab == prefabName && MatchObjectDefinition.Definitions[i.prefab].MatchRecipe != null).Count;
            var result = retrieved < 5 ? retrieved < 3 ? DragonBookItem.MergeInfo.None : DragonBookItem.MergeInfo.Merge3 : DragonBookItem.MergeInfo.Merge5;
            MERGE_INFO_CACHE[prefabName] = result;

            return result;
        }

        #endregion

        #region Breed

        /// <summary>
        /// Original level = 1, Heir level = 11
        /// Array will be sized 11
        /// </summary>
        /// <param name="breedId"></param>
        /// <returns></returns>
        public int[] GetCountPerLevel(string breedId)
        {
            // The index is the level for dragons and the level minus 1 for eggs, e.g. an egg of
            // level 3 counts at index 2 and a dragon of level 3 at index 3; levels of 11 and up
            // are logged and skipped.
            var arr = new int[11];
            var itemRequest = GetItems(breedId);
            foreach (var item in itemRequest)
            {
                if (item.level < arr.Length)
                {
                    var fixedLevel = item.level - (item.type == DragonBookItem.Type.Egg ? 1 : 0);
                    arr[fixedLevel]++;
                }
                else
                {
                    Debug.LogError("Dragon level is higner then expected. Increase array size.");
                }
            }

            return arr;
        }
        #endregion

        #region Helpers

        public static string GetBreedId(DrawnObject obj)
        {
            return obj.Definition.ChainLocID;
        }

        #endregion
    }
}
