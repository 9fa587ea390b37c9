namespace BrataRen.Framework.Services.IDService {
    /// <summary>
    /// A source of an extra id that the id service can be extended with.
    /// </summary>
    public interface IIDProvider {
    }
}
