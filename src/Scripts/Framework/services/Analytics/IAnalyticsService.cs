using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// The game's analytics events and revenue.
    /// </summary>
    public interface IAnalyticsService
    {
        void TrackEvent(string i_eventName);

        void TrackEvent(string i_eventName, Dictionary<string, string> i_parameters);

        void TrackRevenue(int i_revenueInCents, Dictionary<string, string> i_parameters);

        object CreateServerRevenueEvent(string i_source, int i_revenueInCents, Dictionary<string, string> i_parameters);

        void DestroyAnalyticsData();
    }
}
