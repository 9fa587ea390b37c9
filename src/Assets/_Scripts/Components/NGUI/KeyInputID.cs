public enum KeyInputID
{
    MainAction,
}
