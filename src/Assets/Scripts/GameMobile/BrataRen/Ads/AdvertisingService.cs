// Stands in for the ad provider: no ad is ever loaded, ready or shown, so no ad event is ever raised.
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdvertisingService : AbstractService, IAdvertising
    {
        private readonly Dictionary<AdEvent, Action<AdEvent, AdEventData>> listeners = new Dictionary<AdEvent, Action<AdEvent, AdEventData>>();

        public AdvertisingService() : base(null)
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            listeners.Clear();
        }

        public void AddListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener)
        {
            Action<AdEvent, AdEventData> current;
            listeners.TryGetValue(i_event, out current);
            listeners[i_event] = current + i_listener;
        }

        public void RemoveListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener)
        {
            Action<AdEvent, AdEventData> current;
            if (listeners.TryGetValue(i_event, out current))
            {
                listeners[i_event] = current - i_listener;
            }
        }

        public bool IsRewardedVideoLoaded(string i_adUnitID)
        {
            return false;
        }

        public bool IsRewardedVideoLoading(string i_adUnitID)
        {
            return false;
        }

        public void PrepareRewardedVideo(string i_adUnitID)
        {
            des.Info("No rewarded video to prepare for " + i_adUnitID);
        }

        public bool CanShowRewardedVideo(string i_adUnitID)
        {
            return false;
        }

        public void ShowRewardedVideo(string i_adUnitID, bool i_rewarded)
        {
            des.Info("No rewarded video to show for " + i_adUnitID);
        }
    }
}
