using BrataRen.Framework.Services.Advertising;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGAds
    {        
        /// <summary>
        /// The details about ad units to use in a production (i.e. non Test) environment.
        /// </summary>
        public static readonly List<AdUnitInfo> adUnits = new List<AdUnitInfo>
        {
            // REWARDED_VIDEO { // phone
            new AdUnitInfo(AdDeviceType.MOBILE, ID_REWARDED_VIDEO, "YOUR_AD_UNIT_ID_1", AdType.REWARDED_VIDEO),

            // REWARDED_VIDEO { // tablet
            new AdUnitInfo(AdDeviceType.TABLET, ID_REWARDED_VIDEO, "YOUR_AD_UNIT_ID_2", AdType.REWARDED_VIDEO),
        };

        /// <summary>
        /// The details about ad units to use in a Test environment.
        /// </summary>
        public static readonly List<AdUnitInfo> facebookAdUnits = new List<AdUnitInfo>
        {
            // REWARDED_VIDEO { // phone
            new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.REWARDED_VID, "YOUR_AD_UNIT_ID_3", AdType.REWARDED_VIDEO),

            // REWARDED_VIDEO { // tablet
            new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.REWARDED_VID, "YOUR_AD_UNIT_ID_4", AdType.REWARDED_VIDEO),
        };

        /// <summary>
        /// Set to true to display test ads; false otherwise.
        /// </summary>
        public static bool SHOW_TEST_ADS
        {
            get { return false; }
        }

        /// <summary>
        /// Notifies listeners when a new video ad becomes available for viewing.
        /// </summary>
        public static event EventHandler OnRewardedVideoLoaded;

        /// <summary>
        /// The unique ID for watching a Rewarded Video ad.
        /// </summary>
        public const string ID_REWARDED_VIDEO = "REWARDED_VID";
        /// <summary>
        /// Prepares the service for handling ad requests for the Merge Dragons game.
        /// </summary>
        public static void Init()
        {
            LorraVex.GetAds().AddListener(AdEvent.REWARDED_VIDEO_DID_LOAD, _OnRewardedVideoLoaded);
            LorraVex.GetAds().AddListener(AdEvent.USER_REWARD_RECEIVED, _OnRewardReceived);
        }

        /// <summary>
        /// Stops the service from handling requests for Merge Dragons ads and returns
        /// any resources back to the system.
        /// </summary>
        public static void Destroy()
        {
            LorraVex.GetAds().RemoveListener(AdEvent.REWARDED_VIDEO_DID_LOAD, _OnRewardedVideoLoaded);
            LorraVex.GetAds().RemoveListener(AdEvent.USER_REWARD_RECEIVED, _OnRewardReceived);
        }

        /// <summary>
        /// Prepare an ad for Rewarded Video for this app.
        /// </summary>
        public static void PrepareRewardedVideo()
        {
            if (MergeDragonsAppConfig.CHILD_MODE_ON) return;

            // only prepare if nobody beat us to it...
            if(LorraVex.GetAds().IsRewardedVideoLoaded(ID_REWARDED_VIDEO) == false &&
               LorraVex.GetAds().IsRewardedVideoLoading(ID_REWARDED_VIDEO) == false)
                LorraVex.GetAds().PrepareRewardedVideo(ID_REWARDED_VIDEO);
        }

        /// <summary>
        /// Predicate that determines if a Rewarded Video ad can be shown.
        /// </summary>
        /// <returns> True if the app can show a video ad; False otherwise. </returns>
        public static bool CanShowRewardedVideo()
        {
            return !MergeDragonsAppConfig.CHILD_MODE_ON && LorraVex.GetAds().CanShowRewardedVideo(ID_REWARDED_VIDEO);
        }

        /// <summary>
        /// A Rewarded Video ad is available to show.
        /// 
        /// NOTE: This function simply tells the ad service to show the video ad; it
        ///       does not invoke the callback that will issue the reward for viewing
        ///       the ad.
        /// </summary>
        /// <param name="callbackTag"> The unique identifier for this client. </param>
        /// <param name="callbackData"> Any supplimentary data that is required to handle
        ///                             a reward for viewing the ad. </param>
        /// <param name="callback"> The function to invoke to handle a reward for viewing
        ///                         an ad. </param>
        public static void ShowRewardedVideo(string callbackTag, object callbackData, Action<string,object> callback)
        {
            if (CanShowRewardedVideo())
            {
                rewardCallback = callback;
                rewardCallbackTag = callbackTag;
                rewardCallbackData = callbackData;
                LorraVex.GetAds().ShowRewardedVideo(ID_REWARDED_VIDEO, true);
            }
        }

        /// <summary>
        /// Notify listeners that a new Rewarded Video ad is available for viewing.
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="data"></param>
        private static void _OnRewardedVideoLoaded(AdEvent evt, AdEventData data)
        {
            if (OnRewardedVideoLoaded != null) 
                OnRewardedVideoLoaded(null, null);
        }

        /// <summary>
        /// Reward the player for viewing this ad.
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="data"></param>
        private static void _OnRewardReceived(AdEvent evt, AdEventData data)
        {
            if (rewardCallback != null)
                rewardCallback(rewardCallbackTag, rewardCallbackData);

            rewardCallback = null;
            rewardCallbackTag = null;
            rewardCallbackData = null;
        }

        private static string rewardCallbackTag;
        private static object rewardCallbackData;
        private static Action<string,object> rewardCallback;
    }
}
