// The text prefabs a shout can be shown with (resource names).
public enum ShoutPrefabID
{
    FloatingTextPro_ShoutYelloPurple
}
