namespace BrataRen.Framework.Services.User
{
    /// <summary>
    /// The user of this install: its user id, this device's ids, and whether this is the first run.
    /// </summary>
    public interface IUserService
    {
        string GetUserID();

        string GetDeviceID();

        string GetIDFA();

        bool IsFirstInstall();
    }
}
