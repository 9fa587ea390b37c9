/// <summary>
/// Error codes of the framework's general exceptions.
/// </summary>
public static class EGGGeneralException
{
    public const int INSTOGRAM_SERVICE__INSTOGRAM_REQUEST_ERROR = 20001;
}
