/*
 * Level catalogue service that keeps each LevelData in a keyed store, wrapped together with a
 * per-level world-map flag, and answers queries by filtering that store. Each getter walks all
 * entries, keeps the ones that pass its test and returns a new list, so callers can change the
 * result without touching the store.
 */
using BrataRen.Framework.Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGLevelDBService : ILevelDBService, IService
    {
        /// <summary>
        /// Wraps a level with its ID and a world-map flag. The flag can only be switched on, never
        /// back off.
        /// </summary>
        private class LevelDataContainer
        {
            public LevelDataContainer(string levelId, LevelData level)
            {
                this.LevelId = levelId;
                this.Level = level;
            }

            public string LevelId { get; }
            public LevelData Level { get; }
            public bool OnWorldMap { get; private set; }
            /// <summary>
            /// These read straight through to the wrapped LevelData, so changes to that object show
            /// up in later queries.
            /// </summary>
            public bool IsEventLevel => this.Level.IsEventLevel;
            public bool IsTestLevel => this.Level.IsTest;

            public void SetLevelIsOnWorldMap()
            {
                OnWorldMap = true;
            }
        }

        /// <summary>
        /// The queries read m_dictionary directly, so they see whatever the store's inner
        /// dictionary holds.
        /// </summary>
        private UberDictionary<string, LevelDataContainer> levelData = new UberDictionary<string, LevelDataContainer>("levelData", "GGLevelDBService.cs");
        private bool isWorldMapLevelsInitialised;

        public GGLevelDBService() { }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }

        public void AddLevelData(string levelId, LevelData level)
        {
            
        }

        public void SetLevelIsOnWorldMap(string levelId)
        {
            
        }

        public bool IsWorldMapLevelsInitialised()
        {
            return isWorldMapLevelsInitialised;
        }

        public List<LevelData> GetAllLevels()
        {
            return levelData.m_dictionary.Values.Select(p => p.Level).ToList();
        }

        public List<LevelData> GetNonWorldMapLevels()
        {
            // Complement of GetWorldMapLevels: each stored level lands in exactly one of the two
            // lists.
            return levelData.m_dictionary.Values.Where(p => !p.OnWorldMap).Select(p => p.Level).ToList();
        }

        public List<LevelData> GetWorldMapLevels()
        {
            return levelData.m_dictionary.Values.Where(p => p.OnWorldMap).Select(p => p.Level).ToList();
        }

        public List<LevelData> GetEventLevels()
        {
            return levelData.m_dictionary.Values.Where(p => p.IsEventLevel).Select(p => p.Level).ToList();
        }

        public List<LevelData> GetTestLevels()
        {
            return levelData.m_dictionary.Values.Where(p => p.IsTestLevel).Select(p => p.Level).ToList();
        }

    }
}
