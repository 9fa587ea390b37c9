public enum SpecialStateID
{
    None,
    ResetIsASuccess,
}
