namespace BrataRen.Framework.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical,
        Custom
    }
}
