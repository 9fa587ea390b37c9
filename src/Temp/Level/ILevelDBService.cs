namespace BrataRen.MergeDragons
{
    // Keeps track of the game's levels for the level test tool
    public interface ILevelDBService
    {
        void AddLevelData(string levelId, LevelData level);
        void SetLevelIsOnWorldMap(string levelId);
    }
}
