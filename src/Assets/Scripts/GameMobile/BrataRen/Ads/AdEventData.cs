namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// What comes with an ad event.
    /// </summary>
    public class AdEventData
    {
    }
}
