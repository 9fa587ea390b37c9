namespace BrataRen.Framework.Services.IDService {
    /// <summary>
    /// The ids this user and device are known by on each platform.
    /// </summary>
    public interface IIDService {
    }
}
