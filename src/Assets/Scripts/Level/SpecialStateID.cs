public enum SpecialStateID
{
    ResetIsASuccess,
}
