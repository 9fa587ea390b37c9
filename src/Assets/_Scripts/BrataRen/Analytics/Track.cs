using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The game's metrics: each call becomes an event handed to the analytics service, unless the player
/// turned metrics off in the settings (kept with the player's metrics, InnerMetrics, in the save).
/// </summary>
public static class Track
{
    public static bool Enabled
    {
        get { return InnerMetrics.MetricsOn; }
    }

    public static void Enable()
    {
        InnerMetrics.MetricsOn = true;
        GGSaveLoad.SaveEssentials();
    }

    public static void Disable()
    {
        InnerMetrics.MetricsOn = false;
        GGSaveLoad.SaveEssentials();
    }

    public static string GetDrawnObjDisplayName(MatchObjectDefinition i_definition)
    {
        return i_definition == null ? string.Empty : i_definition.EnglishName;
    }

    public static void DragonPowerIncreased(string i_levelID, DrawnObject i_object, int i_totalDragonPower)
    {
        send("DragonPowerIncreased", "level", i_levelID, "object", i_object.name, "total_dragon_power", i_totalDragonPower);
    }

    public static void ObjectCreated(string i_levelID, DrawnObject i_object, int i_count)
    {
        send("ObjectCreated", "level", i_levelID, "object", i_object.name, "count", i_count);
    }

    public static void ErrorLoadingLevel(string i_levelID)
    {
        send("ErrorLoadingLevel", "level", i_levelID);
    }

    public static void LevelLoadSuccessful(string i_levelID)
    {
        send("LevelLoadSuccessful", "level", i_levelID);
    }

    public static void LevelWin_Time(LevelData i_level, int i_minutes)
    {
        send("LevelWin_Time", "level", i_level.LevelID, "minutes", i_minutes);
    }

    public static void LevelWin_FirstTime(LevelData i_level)
    {
        send("LevelWin_FirstTime", "level", i_level.LevelID);
    }

    public static void LevelWin_Points(LevelData i_level, int i_points)
    {
        send("LevelWin_Points", "level", i_level.LevelID, "points", i_points);
    }

    public static void LevelLose(LevelData i_level, int i_minutes)
    {
        send("LevelLose", "level", i_level.LevelID, "minutes", i_minutes);
    }

    public static void LevelReset(LevelData i_level, int i_minutes)
    {
        send("LevelReset", "level", i_level.LevelID, "minutes", i_minutes);
    }

    public static void PurchasedStoreOrBuildItem(string i_itemName, int i_cost, CurrencyID i_currency)
    {
        send("PurchasedStoreOrBuildItem", "item", i_itemName, "cost", i_cost, "currency", i_currency);
    }

    public static void SpendGems(string i_levelID, int i_gems, string i_reason)
    {
        send("SpendGems", "level", i_levelID, "gems", i_gems, "reason", i_reason);
    }

    public static void SpendGems_RefillChalices(int i_gems)
    {
        send("SpendGems_RefillChalices", "gems", i_gems);
    }

    public static void SpendGems_SpeedUpSleep(int i_gems)
    {
        send("SpendGems_SpeedUpSleep", "gems", i_gems);
    }

    public static void SettingChanged(string i_setting, bool i_value)
    {
        send("SettingChanged", "setting", i_setting, "value", i_value);
    }

    public static void TutorialSettingChanged(bool i_value)
    {
        send("TutorialSettingChanged", "value", i_value);
    }

    public static void TutorialStepComplete(string i_step)
    {
        send("TutorialStepComplete", "step", i_step);
    }

    public static void ResetTutorial()
    {
        send("ResetTutorial");
    }

    public static void PreRatingPopup_LoveIt()
    {
        send("PreRatingPopup_LoveIt");
    }

    public static void PreRatingPopup_Meh()
    {
        send("PreRatingPopup_Meh");
    }

    public static void RatingPopUp_Never()
    {
        send("RatingPopUp_Never");
    }

    public static void RatingPopUp_Okay()
    {
        send("RatingPopUp_Okay");
    }

    public static void RatingPopUp_RemindMe()
    {
        send("RatingPopUp_RemindMe");
    }

    public static void UnirateError(string i_error)
    {
        send("UnirateError", "error", i_error);
    }

    // i_fields: name, value, name, value...
    private static void send(string i_eventName, params object[] i_fields)
    {
        if (!Enabled)
        {
            return;
        }
        IAnalyticsService analytics = ServiceLocator.Instance.GetService<IAnalyticsService>();
        if (analytics == null)
        {
            Debug.Log("[Track] " + i_eventName + " (no analytics service)");
            return;
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        for (int i = 0; i + 1 < i_fields.Length; i += 2)
        {
            parameters[(string)i_fields[i]] = i_fields[i + 1] == null ? string.Empty : i_fields[i + 1].ToString();
        }
        analytics.TrackEvent(i_eventName, parameters);
    }
}
