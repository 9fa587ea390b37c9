/// <summary>
/// The messages the game sends to the Android side (their index is the message).
/// </summary>
public enum JavaMethodIndex
{
    Gameplay_leave_shop
}
