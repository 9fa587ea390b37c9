/*
 * Relays Unity's application pause callback to subscribers of OnApplicationPauseStatus, passing
 * true on pause and false on resume.
 */
using System;
using UnityEngine;

public class ApplicationPauseNotifier : MonoBehaviour
{
    public event Action<bool> OnApplicationPauseStatus;

    private void OnApplicationPause(bool pauseStatus)
    {
        if (OnApplicationPauseStatus != null) {
            OnApplicationPauseStatus(pauseStatus);
        }
    }
}
