/// <summary>
/// When placing an object off the board (out of bounds) is reported as an error.
/// </summary>
public enum OOBErrorTypeID
{
    SuppressErrors,
    ShowIfLowerLeftAnchorIsOOB,
    ShowIfAnyOOB,
    ShowIfOverNullCell
}
