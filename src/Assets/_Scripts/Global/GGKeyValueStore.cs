// Keys of values the game keeps in its key-value store (LorraVex.GetDB())
public static class GGKeyValueStore
{
    public const string sDidShowOlderAppMessage = "did_show_older_app_message";
}
