/*
 * A startup logging service that passes the user ID, app version and log messages to the
 * GGStartupLoggingUI held by GameLoader.Instance, and does nothing while that instance is null;
 * its lifecycle methods are empty.
 */
using BrataRen.Framework.Services;

public class GGStartupLogging : AbstractService, IStartupLogging
{
    public GGStartupLogging()
        : base(null)
    {
    }

    public void Awake()
    {
    }

    public void Start()
    {
    }

    public void Destroy()
    {
    }

    public void DisplayUserId(string userid)
    {
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.DisplayUserId(userid);
        }
    }

    public void DisplayAppVersion(string version)
    {
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.DisplayAppVersion(version);
        }
    }

    /// <summary>
    /// Each call replaces the label text, so only the newest message stays visible.
    /// </summary>
    public void Log(string message)
    {
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.Log(message);
        }
    }
}
