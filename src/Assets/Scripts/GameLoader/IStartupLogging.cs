namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Shows boot information (user id, app version, log lines) on the loading screen.
    /// </summary>
    public interface IStartupLogging
    {
        void DisplayUserId(string userid);

        void DisplayAppVersion(string version);

        void Log(string message);
    }
}
