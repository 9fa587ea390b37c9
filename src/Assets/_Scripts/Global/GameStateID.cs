public enum GameStateID
{
    NotInitialized,
    LoadingWorldMap,
    WorldMap,
    LoadingLevel,
    InLevel,
    LoadingFriendCamp,
    InFriendCamp,
    Error,
}
