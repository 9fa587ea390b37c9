/*
 * Holds one backend service, set through Init, and hands out its modules lazily through static
 * properties. Each module getter asks the service for its module on the first read after Init,
 * caches the result, and raises a matching enabled flag. Before Init, every getter returns null
 * and every flag stays false. The cached modules and flags are static, so all callers in the
 * process share them.
 */
using UnityEngine;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.PushNotification;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.GameBackend
{
    public static class GameBackend
    {
        /// <summary>
        /// Cached by the getter below; if GetModule returns null, this stays null and the service
        /// is asked again on the next read.
        /// </summary>
        private static MDSocialGBSModule mdSocialModule;
        public static MDSocialGBSModule MDSocialModule
        {
            get
            {
                // The first read after Init queries the service; later reads return the cached
                // module without calling it.
                if ((mdSocialModule == null) && (gameBackendService != null))
                {
                    mdSocialModule = gameBackendService.GetModule<MDSocialGBSModule>();
                    mdSocialModuleEnabled = true;
                }

                return mdSocialModule;
            }
        }

        /// <summary>
        /// Turns true the first time the getter queries a set service, and stays false until that
        /// property is read.
        /// </summary>
        private static bool mdSocialModuleEnabled;
        public static bool MDSocialModuleEnabled
        {
            get
            {
                return mdSocialModuleEnabled;
            }
        }

        /// <summary>
        /// Written only by the first Init call; when null, all module getters return null.
        /// </summary>
        private static IGameBackendService gameBackendService = null;
        private static bool initialized = false;
        /// <summary>
        /// Only the first call takes effect, so later calls with another service are ignored. A
        /// null first argument still sets initialized, which leaves the service null for good.
        /// </summary>
        internal static void Init(IGameBackendService i_service)
        {
            if (!initialized)
            {
                gameBackendService = i_service;
                initialized = true;
            }
        }


        private static AuthenticationGBSModule authenticationModule;
        /// <summary>
        /// Works like MDSocialModule: it is fetched once after Init and then reused.
        /// </summary>
        public static AuthenticationGBSModule AuthenticationModule
        {
            get
            {
                if ((authenticationModule == null) && (gameBackendService != null))
                {
                    authenticationModule = gameBackendService.GetModule<AuthenticationGBSModule>();
                    authenticationModuleEnabled = true;
                }

                return authenticationModule;
            }
        }

        /// <summary>
        /// Set by the AuthenticationModule getter on its first query of the service.
        /// </summary>
        private static bool authenticationModuleEnabled;
        public static bool AuthenticationModuleEnabled
        {
            get
            {
                return authenticationModuleEnabled;
            }
        }
        private static CommonGBSModule commonModule;
        /// <summary>
        /// Works the same lazy way, caching the common module after its first fetch.
        /// </summary>
        public static CommonGBSModule CommonModule
        {
            get
            {
                if ((commonModule == null) && (gameBackendService != null))
                {
                    commonModule = gameBackendService.GetModule<CommonGBSModule>();
                    commonModuleEnabled = true;
                }

                return commonModule;
            }
        }

        private static bool commonModuleEnabled;
        public static bool CommonModuleEnabled
        {
            get
            {
                return commonModuleEnabled;
            }
        }

        private static PersistencyGBSModule persistencyModule;
        /// <summary>
        /// The persistence module is fetched on the first read after Init and then reused.
        /// </summary>
        public static PersistencyGBSModule PersistencyModule
        {
            get
            {
                if ((persistencyModule == null) && (gameBackendService != null))
                {
                    persistencyModule = gameBackendService.GetModule<PersistencyGBSModule>();
                    persistencyModuleEnabled = true;
                }

                return persistencyModule;
            }
        }

        /// <summary>
        /// Stays false until PersistencyModule has been read with a service set.
        /// </summary>
        private static bool persistencyModuleEnabled;
        public static bool PersistencyModuleEnabled
        {
            get
            {
                return persistencyModuleEnabled;
            }
        }

        private static PushNotificationGBSModule pushNotificationModule;
        /// <summary>
        /// The push notification module follows the same fetch-once pattern as the other getters.
        /// </summary>
        public static PushNotificationGBSModule PushNotificationModule
        {
            get
            {
                if ((pushNotificationModule == null) && (gameBackendService != null))
                {
                    pushNotificationModule = gameBackendService.GetModule<PushNotificationGBSModule>();
                    pushNotificationModuleEnabled = true;
                }

                return pushNotificationModule;
            }
        }

        /// <summary>
        /// Raised only by the PushNotificationModule getter, so it reads false before that
        /// property's first read.
        /// </summary>
        private static bool pushNotificationModuleEnabled;
        public static bool PushNotificationModuleEnabled
        {
            get
            {
                return pushNotificationModuleEnabled;
            }
        }
    }
}
