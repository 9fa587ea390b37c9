namespace BrataRen.MergeDragons.DragonBook
{
    /// <summary>
    /// Game data loaded once at boot and shared: the dragon breeds (load step LoadBreeds).
    /// </summary>
    public static class GameData
    {
        public static DragonBreed[] breeds = new DragonBreed[0];
    }
}
