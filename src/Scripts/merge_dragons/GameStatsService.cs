using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using GameSparks.Api.Requests;
using Newtonsoft.Json;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// Keeps the last value of each game statistic and sends the changed ones to the game backend (a GameSparks event).
    /// </summary>
    public class GameStatsService : AbstractService, IGameStatsService
    {
        private const string PERSISTENCY__GAME_STATS = "game_stats";

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        private Dictionary<string, int> stats;

        public GameStatsService() : base(null) { }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }

        public void Update(string i_statName, int i_value)
        {
            if (stats == null)
            {
                stats = JsonConvert.DeserializeObject<Dictionary<string, int>>(persistencyService.GetString(PERSISTENCY__GAME_STATS, string.Empty)) ?? new Dictionary<string, int>();
            }

            if (stats.TryGetValue(i_statName, out int current) && current == i_value)
            {
                return;
            }

            stats[i_statName] = i_value;
            persistencyService.SetString(PERSISTENCY__GAME_STATS, JsonConvert.SerializeObject(stats), true);

            new LogEventRequest()
                .SetEventKey("updateGameStats")
                .SetEventAttribute("stat", i_statName)
                .SetEventAttribute("value", i_value.ToString())
                .Send(response =>
                {
                    if (response.HasErrors)
                    {
                        des.Info("Game stat " + i_statName + " was not sent: " + response.Errors.JSON);
                    }
                });
        }
    }
}
