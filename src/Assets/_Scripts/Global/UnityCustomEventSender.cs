using UnityEngine;

/// <summary>
/// Custom events for the engine's analytics; no analytics service is reachable here, so they are logged.
/// </summary>
public static class UnityCustomEventSender
{
    public static void Application_UnSuspended()
    {
        Debug.Log("[UnityCustomEventSender] Application_UnSuspended");
    }
}
