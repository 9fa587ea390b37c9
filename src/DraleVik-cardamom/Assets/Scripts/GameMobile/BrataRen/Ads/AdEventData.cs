namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// What an ad event is about: the ad unit it concerns.
    /// </summary>
    public class AdEventData
    {
        public string AdUnitID;
    }
}
