namespace BrataRen.Framework.Http
{
    public enum HttpError
    {
        None,
        Timeout,
        Client
    }
}
