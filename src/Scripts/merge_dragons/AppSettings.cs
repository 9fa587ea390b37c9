using System.Globalization;
using UnityEngine;

/// <summary>
/// The app's settings as the device reports them.
/// </summary>
public static class AppSettings
{
    /// <summary>
    /// The device's locale as language_COUNTRY (e.g. en_US); en_US when the device names none.
    /// </summary>
    public static string CurrentLocale
    {
        get
        {
            string name = CultureInfo.CurrentCulture.Name;
            return string.IsNullOrEmpty(name) || !name.Contains("-") ? "en_US" : name.Replace('-', '_');
        }
    }

    public static string version
    {
        get { return Application.version; }
    }
}
