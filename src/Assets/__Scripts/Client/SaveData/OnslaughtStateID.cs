public enum OnslaughtStateID
{
}
