using System;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Ads: rewarded videos by ad unit id, and listeners of the ad events.
    /// </summary>
    public interface IAdvertising
    {
        void AddListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener);

        void RemoveListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener);

        bool IsRewardedVideoLoaded(string i_adUnitID);

        bool IsRewardedVideoLoading(string i_adUnitID);

        void PrepareRewardedVideo(string i_adUnitID);

        bool CanShowRewardedVideo(string i_adUnitID);

        void ShowRewardedVideo(string i_adUnitID, bool i_rewarded);
    }
}
