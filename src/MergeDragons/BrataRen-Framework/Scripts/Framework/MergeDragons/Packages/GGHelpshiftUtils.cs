/*
 * Opens the Helpshift FAQ screen with a snapshot of player state attached as custom metadata.
 * ShowHelpshift builds the SDK config, and GetMetadataMap fills in the metadata at call time. It
 * reads from the Facebook adapter, InnerMetrics, currencies, level data, cloud save, the user
 * service, app info and the sync manager. If InnerMetrics has no save object, it is first loaded
 * from saved metrics, so the metric reads below never run against an uninitialised store.
 */
using BrataRen.Framework.Services.Analytics;
using System.Collections.Generic;
using UnityEngine;
using Helpshift;
using BrataRen.MergeDragons;
using I2.Loc;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using System;

/// <summary>
/// Wrapper for helpshift to make it easier to customize, and call from the game
/// </summary>
public static class GGHelpshiftUtils {
	
	/// <summary>
	/// Show helpshift from the game, add meta data and custom flags from here.
	/// </summary>
	public static void ShowHelpshift() {
        Dictionary<string, object> config = new Dictionary<string, object>();

        // The metadata map is rebuilt on every call, so it reflects values at the moment the FAQ
        // screen opens.
        config.Add("hs-custom-metadata", GetMetadataMap());
		config.Add("enableContactUs", "always");
		HelpshiftSdk.getInstance().showFAQs(config);
	}

    public static Dictionary<string, object> GetMetadataMap()
    {
        // Stays empty when the player is not logged in to Facebook or GetMe returns null, so the
        // facebook_id key is still sent, just blank.
        string facebookId = string.Empty;
        IFacebook fbAdapter = LorraVex.GetFacebookAdapter();
        if (fbAdapter.IsLoggedIn())
        {
            FBUser me = fbAdapter.GetMe();
            if (me != null) { facebookId = me.Id; }
        }

        if (InnerMetrics.GetSaveDataObject() == null)  //in case innermetrics have not been loaded
        {
            SaveData_InnerMetrics saveData = GGSaveLoad.LoadMetrics();
            InnerMetrics.Init(saveData);
        }

        // Each key is added once, and Dictionary.Add throws on a repeated key, so any new field
        // needs a name not already used here.
        Dictionary<string, object> metadataMap = new Dictionary<string, object>();
        

        //add in app puchase related flags
        metadataMap.Add("iap_spent_amount_dollars", InnerMetrics.DollarsSpentVerified);
        metadataMap.Add("iap_num_purchase_made", InnerMetrics.NumPurchasesMade);
        if (InnerMetrics.MostRecentSpend != null)
            metadataMap.Add("iap_most_recent_purchase", TimeSpan.FromSeconds((ulong)TimeStamp.Current - (ulong)InnerMetrics.MostRecentSpend).TotalDays);
        metadataMap.Add("iap_verification_failed", InnerMetrics.HasEverFailedIapVerification);
        metadataMap.Add("gems_spent", InnerMetrics.GemsSpent);
        metadataMap.Add("gems_purchased", InnerMetrics.GemsPurchased);
        metadataMap.Add("gems_amount", Currencies.GetCurrencyAmount(CurrencyID.Premium));

        if (InnerMetrics.FirstSession != null)
            metadataMap.Add("engage_days_played", TimeSpan.FromSeconds((ulong)new TimeStamp() - (ulong)InnerMetrics.FirstSession).TotalDays);
        metadataMap.Add("engage_dragon_power", LevelDataManager.GetTotalDragonPowerInAllCamps());
        metadataMap.Add("engage_total_stars", LevelDataManager.TotalStarsEarned);
        metadataMap.Add("cloud_save_active", Game.Instance.CloudSaveManager.isActive);
        metadataMap.Add("facebook_id", facebookId);
        metadataMap.Add("servogram_id", LorraVex.GetUserService().GetUserID());
        metadataMap.Add("app_version", BrataRen.Framework.Core.App.GGApp.AppVersion);
        metadataMap.Add("app_build", BrataRen.Framework.Core.App.GGApp.AppBuildNumber);
		
		// Sync values are sent as strings, with "none" substituted for null or empty error text so
		// these fields are never blank.
		metadataMap.Add("sync_connected", GGSyncManager.Instance.IsConnected().ToString());
		metadataMap.Add("sync_error_code", !string.IsNullOrEmpty(GGSyncManager.Instance.ErrorCode) ?  GGSyncManager.Instance.ErrorCode : "none");
		metadataMap.Add("sync_error_message", !string.IsNullOrEmpty(GGSyncManager.Instance.ErrorMessage) ? GGSyncManager.Instance.ErrorMessage : "none");
        return metadataMap;
    }
}
