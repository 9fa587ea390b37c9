/*
 * Turns game data into dragon book pieces. DragonBreedLoader reads breed rows from text tables
 * into DragonBreed records. DragonBookBuilder.BuildBook passes GameData.breeds and the current
 * eggs and monsters to the DragonBook constructor, which calls back into BuildBreed and BuildItem
 * for each tab and entry. DragonBookItem and DragonBookTab are the plain records the book stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public static class DragonBreedLoader
    {
        public const string FILE_MAIN = "_Data_Breeds";
        public const string FILE_EVENT = "_Data_Breeds_Event";

        /// <summary>
        /// Each row becomes one breed; a Type or Rarity text that is not a member name makes
        /// Enum.Parse throw, and a cell of another type makes its cast throw, so one bad row stops
        /// the whole load.
        /// </summary>
        public static DragonBreed[] Load(params string[] filenames)
        {
            var result = new List<DragonBreed>();
            var database = new ExcelTextDatabase(filenames);
            for (var a = 0; a < database.Rows.Count; a++)
            {
                var row = database.Rows[a];
                result.Add(new DragonBreed()
                {
                    id = (string)row["Breed Chain ID"],
                    type = (MonsterTypeID)Enum.Parse(typeof(MonsterTypeID), (string)row["Type"]),
                    rarity = (RarityID)Enum.Parse(typeof(RarityID), (string)row["Rarity"]),
                    sortOrder = (int)row["Sort Order"],
                    shortNameKey = (string)row["Short Name Key"]
                });
            }
            return result.ToArray();
        }
    }

    public static class DragonBookBuilder
    {
        public static DragonBook BuildBook(SaveData_DragonBook saveData)
        {
            return new DragonBook(
                GameData.breeds,
                DragonBookBuilder.GetAllObjs(),
                saveData
            );
        }

        public static DrawnObject[] GetAllObjs()
        {
            var monsters = Monster.Monsters.Cast<DrawnObject>();
            var eggs = DragonBookBuilder.GetEggs();

            // Eggs come first; Union drops objects already yielded, using the type's equality.
            return eggs.Union(monsters).ToArray();
        }

        private static List<DrawnObject> GetEggs()
        {
            if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.Eggs))
            {
                return new List<DrawnObject>(0);
            }

            // Only eggs with a non-empty chain id are kept; a missing Eggs category gives an empty
            // list.
            return DrawnObject.CategoryObjects[CategoryID.Eggs].
                Where(obj => !string.IsNullOrEmpty(obj.Definition.ChainLocID)).
                ToList();
        }

        public static DragonBookTab BuildBreed(DragonBreed breed)
        {
            return new DragonBookTab(
                breed: breed,
                prefab: DragonBookBuilder.GetEggPrefab(breed.id)
            );
        }

        /// <summary>
        /// Monster is checked before the Eggs category, and anything else gives null; AddObj never
        /// gets null here because IsValidObj admits only monsters and eggs.
        /// </summary>
        public static DragonBookItem BuildItem(DrawnObject obj)
        {
            if (obj.IsAMonster)
            {
                return BuildItemDragon(obj.AsMonster);
            }
            if (obj.HasCategory(CategoryID.Eggs))
            {
                return BuildItemEgg(obj);
            }
            return null;
        }

        private static DragonBookItem BuildItemEgg(DrawnObject obj)
        {
            var item = new DragonBookItem();
            item.guid = obj.GUID;
            item.type = DragonBookItem.Type.Egg;
            item.breedId = obj.Definition.ChainLocID;
            // Eggs take the definition name while dragons take their own FirstName; the other
            // fields are copied the same way.
            item.name = obj.Definition.Name;
            item.prefab = obj.Definition.PrefabName;
            item.level = obj.Definition.ItemLevel;
            item.dragonPower = obj.Definition.DragonPower;
            item.order = obj.Definition.ChainPosition;
            return item;
        }

        private static DragonBookItem BuildItemDragon(Monster obj)
        {
            var item = new DragonBookItem();
            item.guid = obj.GUID;
            item.type = DragonBookItem.Type.Dragon;
            item.breedId = obj.Definition.ChainLocID;
            item.name = obj.FirstName;
            item.prefab = obj.Definition.PrefabName;
            item.level = obj.Definition.ItemLevel;
            item.dragonPower = obj.Definition.DragonPower;
            item.order = obj.Definition.ChainPosition;
            return item;
        }

        #region Helpers
        
        /// <summary>
        /// Finds the discovery chain by the English text of the breed id: null when no such chain
        /// exists, an empty string when it has no links, otherwise the first link's prefab.
        /// </summary>
        private static string GetEggPrefab(string breedId)
        {
            var key = LanguageManager.GetEnglish(breedId);
            if (!DiscoveryChain.DiscoveryChains.ContainsKey(key))
            {
                return null;
            }
            var chain = DiscoveryChain.DiscoveryChains[key];
            if (chain.ChainSize <= 0)
            {
                return string.Empty;
            }
            return chain.Chain[0].PrefabName;
        }

        #endregion
    }

    public class DragonBookItem
    {
        public enum Type
        {
            Egg,
            Dragon,
        }

        public enum MergeInfo
        {
            None,
            Merge3,
            Merge5
        }

        public ulong guid;
        public Type type;
        public string breedId;
        public string name;
        public string prefab;
        public int level;
        public int dragonPower;
        public int order;
        /// <summary>
        /// Neither builder sets this, so it stays at None.
        /// </summary>
        public MergeInfo merge;
    }

    public class DragonBookTab
    {
        public string prefab;
        public bool isDiscovered;
        public bool isSeen;

        /// <summary>
        /// Tab properties read through this record, so order and rarity come from the loaded breed
        /// data.
        /// </summary>
        private readonly DragonBreed breed;

        public DragonBookTab(DragonBreed breed, string prefab)
        {
            this.breed = breed;
            this.prefab = prefab;
        }

        public string breedId { get { return breed.id; } }
        public RarityID rarity { get { return breed.rarity; } }

        public int order { get { return breed.sortOrder; } }
        /// <summary>
        /// Looked up through I2 localization on every read, so it follows the current language.
        /// </summary>
        public string breedName { get { return I2.Loc.ScriptLocalization.Get(breed.shortNameKey); } }
    }
}
