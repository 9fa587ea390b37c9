public enum MatchStateID
{
    None,
    Idle,
    BeingCarried,
    SwoopingToCell,
    SwoopingToOffGridLocation,
    PostSwoopStillSelected,
    ReservedForMatch,
    ReservedForMatchRecheck,
    Matching,
    Keyhole,
    FlyingToUI,
    Dying,
    Death,
    Icon,
    DrawOnly,
}
