using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.IDService;
using BrataRen.Framework.Services.User;
using UnityEngine;

namespace BrataRen.Framework.Core.App {
    /// <summary>
    /// The framework's boot. Init checks the app configuration, sets the app's identity, loads the core
    /// services into the ServiceLocator (awoken then started in this order: persistency, user, analytics,
    /// id, advertising, A/B test, GDPR), tracks the app version, then dispatches "ggapp-init-complete".
    /// </summary>
    public class GGApp {
        public const string EVENT__INIT_COMPLETE = "ggapp-init-complete";

        public static string AppID          { get; private set; }
        public static string AppVersion     { get; private set; }
        public static int    AppBuildNumber { get; private set; }
        public static string PlatformStr    { get; private set; }
        public static string Environment    { get; private set; } = GGEnvironment.UNKNWON;

        public static void Init(GGAppConfig i_config) {
            if (i_config == null || !i_config.Validate()) {
                throw GGExceptionHelper.CreateException(10004, typeof(GGApp), new string[] { typeof(GGAppConfig).FullName });
            }

            AppID          = i_config.GGAppID;
            AppVersion     = Application.version;
            AppBuildNumber = int.TryParse(new string((AppVersion ?? string.Empty).Where(char.IsDigit).ToArray()), out int buildNumber) ? buildNumber : 0;
            PlatformStr    = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
            Environment    = getEnvironment(i_config.Mode ?? GGMode.PRODUCTION);

            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> {
                { typeof(IPersistencyService), new PersistencyService() },
                { typeof(IUserService),        new UserService() },
                { typeof(IAnalyticsService),   new AnalyticsService() },
                { typeof(IIDService),          new IDService() },
                { typeof(IAdvertising),        new AdvertisingService() },
                { typeof(IFacebook),           new FacebookService() },
                { typeof(IABTestService),      new ABTestService(i_config.OnABTestRegisterSuccessCallback, i_config.OnABTestRegisterFailCallback, i_config.OnABTestExitTestCallback, i_config.OnABTestBootFlowCompletedCallback) },
                { typeof(IGDPRClientService),  new GDPRClientService(i_config.OnDeleteDataFromDeviceCallback) },
            }, null);

            GGAppVersionTracker.Track();

            EventDispatcher.DispatchEvent(EVENT__INIT_COMPLETE, new Dictionary<string, object> {
                { "appId", AppID },
                { "appVersion", AppVersion }
            });
        }

        private static string getEnvironment(GGMode i_mode) {
            switch (i_mode) {
                case GGMode.STAGING:     return GGEnvironment.STAGING;
                case GGMode.DEVELOPMENT: return GGEnvironment.DEVELOPMENT;
                case GGMode.TEST:        return GGEnvironment.TEST;
                default:                 return GGEnvironment.PRODUCTION;
            }
        }
    }
}
