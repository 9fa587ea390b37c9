public enum SceneID
{
    APP_LOADER,
    GAME_LOADER,
    SCENE_SWITCH,
    Scene_WorldMap,
    Scene_Level,
    Scene_Camp,
}
