/*
 * Boots the app's service layer and exposes it through static accessors. Init registers a listener
 * for the app-init-complete event, then starts GGApp with A/B test and device-data deletion
 * callbacks. When that event arrives, InitGGAppCallback opens a Nakama session, registers the
 * service set with ServiceLocator, runs launch-time setup, sets isReady and invokes the caller's
 * callback. Every Get* accessor is a ServiceLocator lookup, so the services registered there are
 * reachable only after that load. Each Nakama authentication then runs the child-mode check, a
 * camp upload and an id link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Nakama;
using Nakama.TinyJson;

using CommonMark;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Messaging;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.Framework.Services.ID;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.ServiceUtils;
using BrataRen.Framework.Services.Instogram;
using BrataRen.Framework.Services.InstrumentsSDK;
using BrataRen.VelteNor;
using BrataRen.Framework.PushNotification;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using BrataRen.Framework.Logger;
using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.MergeDragons.BrataRen.Friends;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class LorraVex
    {
        /// <summary>
        /// Becomes true only near the end of InitGGAppCallback, after services are loaded and
        /// before the caller's callback runs. Nothing here sets it back to false.
        /// </summary>
        public static bool isReady { get; private set; }

        static GGNakamaSessionApi.ServerProfile server
        = new GGNakamaSessionApi.ServerProfile
        {
            host = "game-backend.example",
            port = 443,
            isSecure = true,
            serverKey = "YOUR_SERVER_KEY"
        };

        /// <summary>
        /// Stored by Init and invoked from InitGGAppCallback. It may be null, which the
        /// null-conditional call allows.
        /// </summary>
        private static ConfigurationFunction initCallback;
        /// <summary>
        /// Created in InitGGAppCallback. The same instance is handed to the friend and cloud
        /// services, so both work over one session.
        /// </summary>
        private static GGNakamaSessionApi nakamaSession;

        private static LogWriter logger = GGLogger.GetLogWriter(typeof(LorraVex));

        /// <summary>
        /// The listener is added before GGApp.Init is called, so it is already in place whenever
        /// the init-complete event is dispatched, even during that call.
        /// </summary>
        public static void Init(ConfigurationFunction i_initCallback = null)
        {
            initCallback = i_initCallback;
            EventDispatcher.AddEventListener("ggapp-init-complete", InitGGAppCallback);
            ContextInitializer.Initialize();
            string i_GGInstanceName = "mergedragonsa";
            ABTestService.RegisterSuccessCallback i_registerSuccessCallback = OnABRegisterSuccess;
            ABTestService.RegisterErrorCallback i_errorCallback = OnABRegisterFail;
            ABTestService.ExitTestCallback i_exitCallback = OnABExitTest;
            ABTestService.ABTestBootFlowCompletedCallback i_bootFlowCompletedCallback = OnABTestBootFlowCompleted;
            GDPRClientServiceConsts.DeleteDataFromDevice i_deleteDataFromDeviceCallback = OnDeleteDataFromDeviceCallback;
            // The config carries the instance name, the A/B register, error, exit and boot-flow
            // callbacks, and the device-data deletion callback defined below.
            GGAppConfig ggAppConfig = new GGAppConfig(i_GGInstanceName, i_registerSuccessCallback, i_errorCallback, i_exitCallback, i_bootFlowCompletedCallback, i_deleteDataFromDeviceCallback);
            GGApp.Init(ggAppConfig);
        }

        /// <summary>
        /// Runs when the init-complete event fires. The order matters: every later step reaches
        /// services through ServiceLocator, which has these services only after LoadServices.
        /// </summary>
        static void InitGGAppCallback(string i_eventType, Dictionary<string, object> i_payload)
        {
            // The Authenticated handler is attached right after the session is created, before the
            // services that hold the session are built.
            nakamaSession = new GGNakamaSessionApi(server);
            nakamaSession.Authenticated += OnNakamaAuthenticate;

            // Keyed by interface type, so each interface maps to exactly one implementation. The
            // Get* accessors below look services up by these same keys.
            Dictionary<Type, IService> services = new Dictionary<Type, IService>
            {
                { typeof(IGameBackendService), new GameBackendService() },
                {typeof(IPushNotification), PushNotificationService.GetPlatformService() },
                {typeof(ICRMService), new CRMService()},
                {typeof(IGameStatsService), new GameStatsService()},
                {typeof(IBundleService), new BundleService()},
                {typeof(ITimerService), new TimerService()},
                //social
                {typeof(ISocialModuleFriendService), new GGNakamaFriendService(nakamaSession)},
                {typeof(ICloudService), new GGNakamaCloudService(nakamaSession)},
                {typeof(IStartupLogging), new GGStartupLogging()},

                //ZID
                { typeof(IZIDService), new ZIDService() },
                { typeof(ICRMServiceForOffer), new WellezoCRMServiceForOffer() },
                { typeof(ICRMOfferManagementService), new CRMOfferManagementService() },
                { typeof(ICRMAttributeManagementService), new CRMAttributeManagementService() },
                { typeof(IAssetBundleService), new AssetBundleService() },
                { typeof(IMessagingService), new MessagingService(null) },

                // User Segmentation
                { typeof(ICRMUserSegmentationService), new CRMUserSegmentationService() },

                //Instogram
                { typeof(IInstogramService), new InstogramService() },
                { typeof(IInstrumentsSDKService), new InstrumentsSDKService() },

                //OFAC Integration
                { typeof(IOFACIntegrationService), new OFACIntegrationService() },

                //LevelJSONDB
                { typeof(ILevelDBService), new GGLevelDBService() },
            };
            ServiceLocator.Instance.LoadServices(services, null);

            // Apply Cloud Save Fix
            GGCloudSaveFix.OnLaunch(GetDB());

            // Loads previously persisted A/B test config into context. OnABRegisterSuccess
            // persists new config, and the failure and exit callbacks delete it.
            GGABTestUtils.ReadPersistedABTestConfigToContext();

            GetBundleService().RefreshBundleData();

            GGUtils.CreateFPSCounter();

            // The user service and the persistence service used just above are resolved from the
            // locator but are not among the services registered in this method.
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(GetUserService().GetUserID());

            // Both callbacks only log; the success path joins the segment names with spaces.
            // isReady and the init callback do not depend on the outcome of this fetch.
            GetCRMUserSegmentationService().FetchUserSegments(() =>
            {
                Debug.Log("---------------->> FetchUserSegments.SUCCESS!!");
                List<string> data = GetCRMUserSegmentationService().GetUserSegments();
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string item in data)
                {
                    stringBuilder.Append(item + " ");
                }
                Debug.Log("---------------->> Segments: " + stringBuilder);
            },
            () =>
            {
                Debug.Log("---------------->> FetchUserSegments.ERROR!!");
            });

            // Set before the callback is invoked, so code run by the callback already sees isReady
            // as true.
            isReady = true;
            initCallback?.Invoke();

            GetMessagingService().SavePushNotificationContact();
        }

        /// <summary>
        /// Runs on every Authenticated event. RequestChildLock is async void and returns at its
        /// first await, so the camp upload and the id link run before the RPC reply arrives.
        /// </summary>
        static void OnNakamaAuthenticate(GGNakamaSessionApi session)
        {
            RequestChildLock(session);
            UploadCampForFriends();
            LinkNakamaId(session);
        }

        /// <summary>
        /// Calls the is_child RPC with the user id in a JSON body. Status 1 stores child_mode_on =
        /// 1, -3 stores 0, and any other status leaves the stored value unchanged. Network, RPC and
        /// parse exceptions are caught and logged here, so none propagate out of this async void
        /// method.
        /// </summary>
        private static async void RequestChildLock(GGNakamaSessionApi session)
        {
            try
            {
                var userId = GetUserService().GetUserID();
                var jsonstr = "{\"servogram_id\":\"" + userId + "\"}";
                var result = await session.client.RpcAsync(session.session,
                                                                "is_child"
                                                                , jsonstr);

                var res = Newtonsoft.Json.JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
                switch (res.status_code)
                {
                    case 1:
                        PlayerPrefs.SetInt("child_mode_on", 1);
                        break;
                    case -3:
                        PlayerPrefs.SetInt("child_mode_on", 0);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        static void UploadCampForFriends()
        {
            // Uploads only when the game is loaded and the cloud save reports unsaved changes.
            // Otherwise authentication triggers no upload.
            if (Game.IsLoaded && GGNakamaCloudSave.IsDirty())
            {
                GGNakamaCloudSave.UploadCampAndDragons();
            }
        }

        static void LinkNakamaId(GGNakamaSessionApi session)
        {
            // The null-conditional chain passes null to LinkNakama when the session, account or
            // user is missing, instead of throwing here.
            var i_deviceId = session?.account?.User?.Id;
            IdLinkEvent.LinkNakama(i_deviceId);
        }

        /// <summary>
        /// Each accessor below is a plain ServiceLocator lookup by interface. IPersistencyService,
        /// IUserService, IAnalyticsService, IGDPRClientService, IFacebook, IAdvertising and
        /// IABTestService are not among the services InitGGAppCallback registers.
        /// </summary>
        public static IOFACIntegrationService GetOFACService()
        {
            return ServiceLocator.Instance.GetService<IOFACIntegrationService>();
        }

        public static ICloudService GetCloudService()
        {
            return ServiceLocator.Instance.GetService<ICloudService>();
        }

        public static IPersistencyService GetDB()
        {
            return ServiceLocator.Instance.GetService<IPersistencyService>();
        }

        public static IUserService GetUserService()
        {
            return ServiceLocator.Instance.GetService<IUserService>();
        }

        public static IAnalyticsService GetAnalytics()
        {
            return ServiceLocator.Instance.GetService<IAnalyticsService>();
        }

        public static IGDPRClientService GetGDPRService()
        {
            return ServiceLocator.Instance.GetService<IGDPRClientService>();
        }

        public static IFacebook GetFacebookAdapter()
        {
            return ServiceLocator.Instance.GetService<IFacebook>();
        }

        public static IPushNotification GetPushNotification()
        {
            return ServiceLocator.Instance.GetService<IPushNotification>();
        }

        public static IAdvertising GetAds()
        {
            return ServiceLocator.Instance.GetService<IAdvertising>();
        }

        public static IBundleService GetBundleService()
        {
            return ServiceLocator.Instance.GetService<IBundleService>();
        }

        public static ITimerService GetTimerService()
        {
            return ServiceLocator.Instance.GetService<ITimerService>();
        }

        public static IGameStatsService GetGameStatsService()
        {
            return ServiceLocator.Instance.GetService<IGameStatsService>();
        }

        public static IGameBackendService GetGameBackendService()
        {
            return ServiceLocator.Instance.GetService<IGameBackendService>();
        }

        public static IABTestService GetABTestService()
        {
            return ServiceLocator.Instance.GetService<IABTestService>();
        }

        public static ISocialModuleFriendService GetFriendService()
        {
            return ServiceLocator.Instance.GetService<ISocialModuleFriendService>();
        }

        public static ICRMService GetCRMService()
        {
            return ServiceLocator.Instance.GetService<ICRMService>();
        }

        public static IStartupLogging GetStartupLogging()
        {
            return ServiceLocator.Instance.GetService<IStartupLogging>();
        }

        public static ICRMServiceForOffer GetWellezoCrmServiceForOffer()
        {
            return ServiceLocator.Instance.GetService<ICRMServiceForOffer>();
        }

        public static ICRMOfferManagementService GetCRMOfferService()
        {
            return ServiceLocator.Instance.GetService<ICRMOfferManagementService>();
        }

        public static ICRMAttributeManagementService GetCRMAttributeService()
        {
            return ServiceLocator.Instance.GetService<ICRMAttributeManagementService>();
        }

        public static IZIDService GetZIDService()
        {
            return ServiceLocator.Instance.GetService<IZIDService>();
        }

        public static IAssetBundleService GetAssetBundleService()
        {
            return ServiceLocator.Instance.GetService<IAssetBundleService>();
        }

        public static ICRMUserSegmentationService GetCRMUserSegmentationService()
        {
            return ServiceLocator.Instance.GetService<ICRMUserSegmentationService>();
        }

        public static IInstogramService GetInstogramService()
        {
            return ServiceLocator.Instance.GetService<IInstogramService>();
        }

        /// <summary>
        /// Despite the accessor's name, this returns the ILevelDBService entry, which
        /// InitGGAppCallback registers as GGLevelDBService.
        /// </summary>
        public static ILevelDBService GetLevelTestToolService()
        {
            return ServiceLocator.Instance.GetService<ILevelDBService>();
        }

        public static IMessagingService GetMessagingService()
        {
            return ServiceLocator.Instance.GetService<IMessagingService>();
        }

        /// <summary>
        /// Persists the newly registered test config and loads it into context. That is the config
        /// later read back at launch by ReadPersistedABTestConfigToContext.
        /// </summary>
        static void OnABRegisterSuccess(ABTestInstanceData i_testInstanceData)
        {
            GGABTestUtils.PersistAndLoadToContextABTestConfigOnRegisterSuccess();
        }

        /// <summary>
        /// A failed registration and leaving a test take the same path: every stored A/B test
        /// record is deleted.
        /// </summary>
        static void OnABRegisterFail(int i_errorCode, string i_errorMessage)
        {
            GGABTestUtils.DeleteAllABTestData();
        }

        static void OnABExitTest(string i_testKey, string i_extraPayload = null)
        {
            GGABTestUtils.DeleteAllABTestData();
        }

        static void OnABTestBootFlowCompleted()
        {
        }

        static void OnCRMRedeemGiftSuccess()
        {
        }

        static void OnCRMRedeemGiftFail()
        {
        }

        /// <summary>
        /// Clears local state in this order: binary save files, sync data, the persistence service,
        /// then PlayerPrefs, which is written to disk immediately. Analytics data is destroyed
        /// last, from a coroutine.
        /// </summary>
        public static void OnDeleteDataFromDeviceCallback()
        {
            GGSaveLoad.localManager.DeleteAllBinaryFiles();
            GGSyncManager.Instance.ClearAllData();
            GetDB().DeleteAll();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            // Attached as a coroutine because the analytics cleanup has to wait across frames for
            // pending events.
            SceneAttachment.AttachCoroutine(DestroyAnalyticsWhenEmpty());
        }

        /// <summary>
        /// Yields one frame per loop while GA still reports pending events, then destroys analytics
        /// data. If events never drain, the destroy call is never reached.
        /// </summary>
        static IEnumerator DestroyAnalyticsWhenEmpty()
        {
            while (GA.HasPendingEvents())
            {
                yield return null;
            }
            LorraVex.GetAnalytics().DestroyAnalyticsData();
        }
    }
}
