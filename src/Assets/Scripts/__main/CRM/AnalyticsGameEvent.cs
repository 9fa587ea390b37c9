/// <summary>
/// Names used in the game's analytics events.
/// </summary>
public static class AnalyticsGameEvent
{
    /// <summary>
    /// The screens of the live event funnel.
    /// </summary>
    public enum EventScreen
    {
        pre_event,
        confirm_okay
    }
}
