using BrataRen.Framework.Services;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// The player's game statistics (e.g. "hometotalstar"), kept and reported to the game backend.
    /// </summary>
    public interface IGameStatsService : IService
    {
        void Update(string i_statName, int i_value);
    }
}
