public enum DeathReasonID
{
    Error,
    MasterMatched,
    SlaveMatched,
    Sold,
    SoldOrTrashed,
    NoHPLeft,
    LifeTimedOut,
    PurposeFulfilled,
    ReachedTarget,
    Replaced,
    Tapped,
    UnSummoned,
    CheatUsed,
}
