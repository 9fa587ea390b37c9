public enum ResettingStateID
{
    None,
    StartReset,
    PauseBeforeExit,
    ResetAndExit,
}
