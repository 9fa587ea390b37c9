/*
 * Three NGUI labels show the user ID, app version and latest log line; Awake blanks all three, and
 * each setter overwrites its label's text instead of appending.
 */
using System;
using UnityEngine;

public class GGStartupLoggingUI : MonoBehaviour
{
    public UILabel UserIdLabel;
    public UILabel VersionLabel;
    public UILabel LogLabel;

    private void Awake()
    {
        UserIdLabel.text = string.Empty;
        VersionLabel.text = string.Empty;
        LogLabel.text = string.Empty;
    }

    public void DisplayUserId(String userId)
    {
        UserIdLabel.text = userId;
    }

    public void DisplayAppVersion(String versionLabel)
    {
        VersionLabel.text = versionLabel;
    }

    public void Log(String message)
    {
        LogLabel.text = message;
    }
}
