/// <summary>
/// An alarm bonus offer: an alarm object on the home land that, bought (in-app purchase iapId) before it times out,
/// shortens dragons' sleep by sleepReduction percent for good.
/// </summary>
public class GGAlarmClock
{
    public string id { get; set; }
    public string iapId { get; set; }
    // Seconds the offer stays on the land.
    public float timeout { get; set; }
    // Percent off shown on the offer.
    public int discount { get; set; }
    // Percent of sleep time it takes off.
    public float sleepReduction { get; set; }
    // The GUID of the alarm object that carries the offer.
    public string attachedDrawnObjectGuid { get; set; }
}
