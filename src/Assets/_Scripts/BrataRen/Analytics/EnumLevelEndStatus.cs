public enum EnumLevelEndStatus
{
    SUCCESS,
    LOSE,
    LEAVE,
    CAMP,
    RESTART,
}
