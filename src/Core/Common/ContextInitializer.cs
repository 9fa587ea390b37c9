/*
 * Registers the game's service configuration in one fluent ContextBuilder chain. Each BeginContext
 * names a context, PutData stores key/value pairs in it, and EndContext closes it before the next
 * one opens. The values cover analytics tokens and event-name maps, A/B service policy and
 * timeout, GDPR options, the game-backend adapter name and module types, CRM redeem handlers and
 * payload callbacks, social and report settings, and three entries in the settings context.
 * Initialize keeps no state of its own; everything it builds is handed to ContextBuilder.
 */
namespace BrataRen.VelteNor {

    using System;
    using System.Collections.Generic;
    using BrataRen.Framework.Context;
    using BrataRen.Framework.Services.ABTest;
    using BrataRen.Framework.Services.CRMService;
    using BrataRen.Framework.Services.GameBackend.Persistency;
    using BrataRen.Framework.Services.GameBackend.PushNotification;
    using BrataRen.Framework.Common;
    using BrataRen.Framework.GGAnalytics.SDK;
    using BrataRen.MergeDragons;
    using UnityEngine;
    using System.Collections;
    
    /// <summary>
    /// Holds the single Initialize entry point and has no fields, so each call builds new handler
    /// instances and starts a fresh ContextBuilder.Create chain.
    /// </summary>
    public static class ContextInitializer {

        /// <summary>
        /// Some arguments are evaluated right here.
        /// FriendReportManager.Instance.GetReportCooldown() runs once during this call, and its
        /// result is what gets stored, so the singleton must be reachable before Initialize runs.
        /// Later cooldown changes do not show up in that entry.
        /// </summary>
        public static void Initialize() {
            // Created empty and stored as the AnalyticsService PayloadExtras entry; this method
            // adds no entries to it. Its values are Func<string>, so each entry is a callback, not
            // a fixed string.
            IDictionary<string, Func<string>> globalProperties = new Dictionary<string, Func<string>>();


            // Stored types vary by entry. BufferType.ASYNC and EnumTestImplPolicy.WEAK are stored
            // as enum values, while the IAP verification policy is stored as its int cast.
            // abservicetimeoutvalue is the float 10f, and enabledModules is a list of Type
            // objects, not instances. The CRM payload maps "facebookUserId" to the method group
            // CrmHelper.GetFacebookId, which is not called here. The six redeem-code handlers and
            // the gift handler are constructed once per call. The three settings entries use a
            // PutData overload with an extra true argument.
            ContextBuilder
                .Create()
                
                /* COMMON CONTEXT */
                .BeginContext("ctx/common")
                    .PutData("shared_s", "SHARED_SECRET_PLACEHOLDER")
                .EndContext()

                    /* CORE CONTEXTS */
                .BeginContext("AnalyticsService")
                    .PutData("ApplicationId", "ANALYTICS_APP_ID_PLACEHOLDER")
                    .PutData("AdjustAppToken", "ADJUST_APP_TOKEN_PLACEHOLDER")
                    .PutData("BufferType", BufferType.ASYNC)
                    .PutData("AdjustAttributionEventToken", "...")
                    .PutData("AdjustRevenueEventToken", "ADJUST_REVENUE_TOKEN_PLACEHOLDER")
                    .PutData("AdjustCustomEventTokenMap",
                        new Dictionary<string, string>() {
                            {"event_day_7", "ADJUST_TOKEN_DAY_7"},
                            {"event_day_30", "ADJUST_TOKEN_DAY_30"},
                            {"event_first_purchase", "ADJUST_TOKEN_FIRST_PURCHASE"},
                            {"event_level_1_complete", "ADJUST_TOKEN_LEVEL_1"},
                            {"event_level_5_complete", "ADJUST_TOKEN_LEVEL_5"},
                            {"event_level_10_complete", "ADJUST_TOKEN_LEVEL_10"},
                            {"event_level_15_complete", "ADJUST_TOKEN_LEVEL_15"},
                            {"event_level_20_complete", "ADJUST_TOKEN_LEVEL_20"},
                            {"event_level_30_complete", "ADJUST_TOKEN_LEVEL_30"},
                            {"event_level_100_complete", "ADJUST_TOKEN_LEVEL_100"},
                            {"event_home_unlocked", "ADJUST_TOKEN_HOME_UNLOCKED"},
                            {"event_chest_open5plus", "ADJUST_TOKEN_CHEST_OPEN_5_PLUS"},
                            {"event_chest_open7plus", "ADJUST_TOKEN_CHEST_OPEN_7_PLUS"},
                            {"event_30_dragon_power", "ADJUST_TOKEN_30_DRAGON_POWER"}
                        })
                    .PutData("PayloadExtras", globalProperties)
                .EndContext()

                .BeginContext("ctx/abservice")
                    .PutData("testimplementationpolicy", EnumTestImplPolicy.WEAK)
                    .PutData("abservicetimeoutvalue", 10f)
                .EndContext()

                .BeginContext("GDPRClientService")
                    .PutData("GDPRSkipConsentApproval", false)        // Manual Select
                    .PutData("HashSecretCode", "HASH_SECRET_CODE_PLACEHOLDER")
                    .PutData("RollbackTimeScaleValue", 1.0f)
                .EndContext()

                .BeginContext("ctx/gamebackend")
                    .PutData("gameBackendAdapter", "Gamesparks")
                    .PutData("enabledModules", new List<Type>() {
                        typeof(PersistencyGBSModule),
                        typeof(PushNotificationGBSModule),
                        typeof(MDSocialGBSModule)
                        })
                .EndContext()

                .BeginContext("ctx/crmservice")
                    .PutData("redeemcodeimpl", new Dictionary<string, ICRMServiceRedeemCodeImpl>() {
                        {MDConsts.CRMModuleRedeeemProductKeys.GEM, new CRMServiceCurrencyGemRedeemCodeImpl()},
                        {MDConsts.CRMModuleRedeeemProductKeys.STONE, new CRMServiceCurrencyStoneRedeemCodeImpl()},
                        {MDConsts.CRMModuleRedeeemProductKeys.EMBLEM, new CRMServiceCurrencyEmblemRedeemCodeImpl()},
                        {MDConsts.CRMModuleReturnProductKeys.GEM, new CRMServiceCurrencyGemReturnCodeImpl()},
                        {MDConsts.CRMModuleReturnProductKeys.STONE, new CRMServiceCurrencyStoneReturnCodeImpl()},
                        {MDConsts.CRMModuleReturnProductKeys.EMBLEM, new CRMServiceCurrencyEmblemReturnCodeImpl()}
                    })
                    .PutData("redeemgiftimpl", new CRMServiceRedeemGiftImpl())
                    .PutData("zyngaappid", "CRM_APP_ID_PLACEHOLDER")
                    .PutData("payload", new Dictionary<string, Func<object>>() {
                        {"facebookUserId", CrmHelper.GetFacebookId}
                    })
                .EndContext()

                .BeginContext("SocialNetworkService")
                    .PutData("FacebookDetailedProfileFlag", true)
                .EndContext()

                .BeginContext("InstogramService")
                    .PutData("userreport_reasons", FriendReportManager.REPORT_REASONS)
                    .PutData("userreporttimelimits_seconds", FriendReportManager.Instance.GetReportCooldown())
                .EndContext()

                /* SETTINGS CONTEXT */
                .BeginContext(MDConsts.SETTINGS__CONTEXT_KEY)
                    .PutData(MDConsts.SETTINGS__KEY__IAP_VERIFICATION_POLICY, (int)PurchaseVerificationPolicy.MEDIUM, true)
                    .PutData(MDConsts.SETTINGS__KEY__IAP_ACTIVE_ITEMS_FILTER_ENABLED, false, true)
                    .PutData(MDConsts.SETTINGS__KEY__REWARDED_VIDEO_ENABLED, true, true)
                .EndContext();
        }
    }
}
