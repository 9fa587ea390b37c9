/*
 * Runs the data-policy flow at app start. Start reads the stored terms-of-service acceptance,
 * consent status and locale, builds a queue of Notice and Consent dialogs on a prefab-based
 * GDPRDialogController, and runs completeProcess when the queue ends or nothing needs showing.
 * completeProcess sends acceptance and consent to the server through the adapter, then dispatches
 * a boot-complete event. Dialog controller events come back to handler methods that persist
 * results, send gdpr_funnel analytics steps, and send REST requests to show or delete personal
 * data. All state is kept in the persistence service under fixed keys, so it survives restarts.
 * Awake must run before Start, since Start and createDialog use the log writer and adapter that
 * Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.DataPolicy.UI;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// Fields marked with ServiceDependency are not set by the constructors here; they are
    /// injected, and Start and sendGDPRClientAnalyticsEvent check them for null before use.
    /// </summary>
    public class GDPRClientService : AbstractService, IGDPRClientService
    {
        /// <summary>
        /// Start stops with a critical log if this or userService is null, so no dialog is built
        /// and no boot-complete event is dispatched.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistenceService;
        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;
        /// <summary>
        /// Not checked in Start; each analytics send checks it and drops the event with a critical
        /// log if it is null.
        /// </summary>
        [ServiceDependency(typeof(IAnalyticsService))]
        private readonly IAnalyticsService analyticsService;
        
        /// <summary>
        /// Set in Awake; every server call (terms acceptance, consent sync, show and delete data)
        /// goes through it with a success callback and a failure callback.
        /// </summary>
        private IGDPRClientAPIAdapter adapter;

        /// <summary>
        /// Set once in Start before createDialog runs there; createDialog uses it to pick the
        /// canvas reference resolution, and buildDialogQueue receives it as a parameter.
        /// </summary>
        private ScreenOrientation screenOrientation;

        private Coroutine timeoutListener;
        /// <summary>
        /// Filled from context in setConfigValuesFromContext (1 when absent) or by
        /// OverrideRollbackTimeScaleValue.
        /// </summary>
        private float rollbackTimeScale;

        /// <summary>
        /// Null until createDialog succeeds; the dialog event handlers are subscribed only after it
        /// is assigned.
        /// </summary>
        private GDPRDialogController dialogController;
        
        // on boot config params
        private GDPRClientServiceConsts.DeleteDataFromDevice onDeleteDataFromDevice;

        /// <summary>
        /// GameObject name looked up, or created, to host the ApplicationPauseNotifier component.
        /// </summary>
        private const string APPLICATION_PAUSE_NOTIFIER_NAME = "ApplicationPauseNotifier";
        /// <summary>
        /// Cached notifier; it is cleared on every active-scene change so that the next lookup
        /// finds or creates it in the new scene.
        /// </summary>
        private ApplicationPauseNotifier applicationPauseNotifier;

        /// <summary>
        /// In-memory copy of the stored original locale, loaded in Start before any write. An empty
        /// value marks a first boot and makes buildDialogQueue show the Notice.
        /// </summary>
        private string originalLocale;
        /// <summary>
        /// Locale in effect for this session, read from AppSettings in Start and replaced on resume
        /// when AppSettings reports a different locale.
        /// </summary>
        private string currentLocale;

        /// <summary>
        /// Hidden parameterless constructor, so outside code must supply the delete callback.
        /// </summary>
        private GDPRClientService() : base() {}

        public GDPRClientService(GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDevice) : base()
        {
            onDeleteDataFromDevice = i_onDeleteDataFromDevice;
        }

        #region AbstractService implementation

        /// <summary>
        /// Creates the log writer and the adapter; Start and createDialog use both, so this must
        /// run first.
        /// </summary>
        public void Awake()
        {
            des = GGLogger.GetLogWriter(typeof(GDPRClientService));

            adapter = new BrataRenGDPRClientAPIAdapter();
        }

        /// <summary>
        /// Reads persisted state, builds and starts the dialog queue or completes at once, then
        /// updates the stored locales.
        /// </summary>
        public void Start()
        {
            if (persistenceService == null)
            {
                des.Critical("Service dependency did not work");
                return;
            }
            
            if (userService == null)
            {
                des.Critical("Service dependency did not work");
                return;
            }

            // Width no greater than height counts as portrait, so a square screen is portrait; for
            // example 1080x1920 gives Portrait and 1920x1080 gives LandscapeLeft.
            screenOrientation = Screen.width <= Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
            
            // pref
            bool localTermsOfServiceStatus = getTermsOfServiceStatus();
            // Local values are read before any dialog runs, so the queue decision uses the state
            // as it was at boot.
            ConsentStatus localConsentStatus = GetConsentStatus();
            originalLocale = getOriginalLocale();
            currentLocale = AppSettings.CurrentLocale;

            // Dialog text follows the device system language, not currentLocale.
            Translator.SwitchTranslationViaSystemLanguage(Application.systemLanguage);
            
            // local parameter init
            setConfigValuesFromContext();
            
            // logic
            if (!createDialog() || !buildDialogQueue(localTermsOfServiceStatus, localConsentStatus, screenOrientation))
            {
                completeProcess();
            }
            else
            {
                dialogController.Dequeue();
            }

            // First app boot or locale changed, cache it as original locale
            if (string.IsNullOrEmpty(originalLocale) || !originalLocale.Equals(currentLocale))
            {
                setOriginalLocale(currentLocale);
            }

            // Set last locale
            setLastLocale(currentLocale);
        }

        public void Destroy()
        {
        }

        #endregion
        
        /// <summary>
        /// Returns true only when the device is online and a controller exists or can be created.
        /// Offline, it shows the Error dialog with CONNECTION_ERROR if a controller exists and
        /// returns false.
        /// </summary>
        public bool ShowPrivacyPolicySettings()
        {
            // The canvas is created only when none exists yet, so repeated calls reuse one
            // controller.
            bool dialogControllerReady = dialogController != null || createDialog();
            bool privacyPolicyDisplayed = false;
            Debug.LogWarning("ShowPrivacyPolicySettings===" + dialogControllerReady);
            if (!isInternetReachable())
            {
                if (dialogControllerReady)
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.CONNECTION_ERROR, true }
                    });
                }
                else
                {
                    des.Critical("Internet is not reachable and DialogController is not instantiating.");
                }
            } 
            else if (dialogControllerReady)
            {
                var consentStatus = GetConsentStatus();
                var consentShowedOnce = getConsentShowedOnce();
                var needsSkipping = IsConsentDialogSkippingNeeded();
                // The consent switch is shown only if consent was shown before or has an answer,
                // and the context does not ask to skip it. Example: NO_RESPONSE and never shown
                // gives SKIP_CONSENT true.
                var showConsentSwitch = (consentShowedOnce || consentStatus != ConsentStatus.NO_RESPONSE) && !needsSkipping;

                dialogController.ShowDialog(GDPRDialogController.DialogType.PrivacySettings, new Dictionary<DialogOptions, object>
                {
                    { DialogOptions.SKIP_CONSENT, !showConsentSwitch },
                    { DialogOptions.CONSENT_STATUS, consentStatus }
                });

                privacyPolicyDisplayed = true;
            }
            
            return privacyPolicyDisplayed;
        }

        /// <summary>
        /// setConfigValuesFromContext always overwrites this field in Start, so an override set
        /// before Start is lost.
        /// </summary>
        public void OverrideRollbackTimeScaleValue(float i_rollbackValue)
        {
            rollbackTimeScale = i_rollbackValue;
        }

        /// <summary>
        /// Stored as an int; a missing key reads as NO_RESPONSE.
        /// </summary>
        public ConsentStatus GetConsentStatus() 
        {
            return (ConsentStatus) persistenceService.GetInt("data_policy_consent_status", (int) ConsentStatus.NO_RESPONSE);
        }

        /// <summary>
        /// Depends on currentLocale, which is set only in Start and on resume.
        /// </summary>
        public bool IsEEAUser()
        {
            return Util.IsEEAUser(currentLocale);
        }

        /// <summary>
        /// A missing context entry means false; a stored value that is not a boxed bool makes the
        /// unboxing cast throw InvalidCastException.
        /// </summary>
        public bool IsConsentDialogSkippingNeeded()
        {
            object skipObject = Context.Context.GetInstance().GetData("GDPRClientService", "GDPRSkipConsentApproval");

            return skipObject != null && (bool)skipObject;
        }

        /// <summary>
        /// Find-or-create: it reuses a scene object with the fixed name, or creates one, then adds
        /// the component if it is not there yet.
        /// </summary>
        private ApplicationPauseNotifier getApplicationPauseNotifier()
        {
            if (applicationPauseNotifier == null)
            {
                GameObject getNotifierObject = GameObject.Find(APPLICATION_PAUSE_NOTIFIER_NAME) ??
                                               new GameObject(APPLICATION_PAUSE_NOTIFIER_NAME);
                applicationPauseNotifier = getNotifierObject.GetComponent<ApplicationPauseNotifier>();
                if (applicationPauseNotifier == null)
                    applicationPauseNotifier = getNotifierObject.AddComponent<ApplicationPauseNotifier>();
            }
            return applicationPauseNotifier;
        } 

        /// <summary>
        /// Subscribes now and again after each scene change; the cached reference is cleared first
        /// so the handler attaches to the notifier in the new scene.
        /// </summary>
        private void subscribeApplicationPauseNotifier()
        {
            SceneManager.activeSceneChanged += (current, next) =>
            {
                applicationPauseNotifier = null;
                getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
            };
            getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
        }

        #region BUILD DATA
        
        /// <summary>
        /// Reads the rollback time scale from context entry
        /// GDPRClientService/RollbackTimeScaleValue.
        /// </summary>
        private void setConfigValuesFromContext()
        {
            var context = Context.Context.GetInstance();
            
            if (!context.ContainsData("GDPRClientService", "RollbackTimeScaleValue"))
            {
                des.Warning("Context has not been initialised with rollback time scale value. It will be set to 1f.");
                rollbackTimeScale = 1F;
            }
            else
            {
                // The unboxing cast needs a stored float; a double or an int in the context would
                // throw InvalidCastException.
                rollbackTimeScale = (float) context.GetData("GDPRClientService", "RollbackTimeScaleValue");
            }
        }
        
        #endregion
        
        #region DIALOG
        
        /// <summary>
        /// Loads the GDPRCanvas_Legacy prefab from Resources and instantiates it. It then sets the
        /// scaler resolution, takes the controller, makes sure an EventSystem exists and subscribes
        /// the handlers. It returns false without creating anything if the prefab is missing or the
        /// instantiated object is not a GameObject.
        /// </summary>
        private bool createDialog()
        {
            string name = "GDPRCanvas";
            UnityEngine.Object original = null;

            name += "_Legacy";

            if (original == null)
            {
                original = Resources.Load(name);
            }

            // If base resource is not exists, do not instantiate UI.
            if (original == null)
            {
                des.Debug("No Resources found as " + name);
                return false;
            }

            GameObject dialogCanvas = Instantiate(original) as GameObject;
            if (dialogCanvas == null)
            {
                des.Debug("Cannot instantiate " + name + " object.");
                return false;
            }
            // The prefab is expected to contain a CanvasScaler; if none is found, the next line
            // throws.
            CanvasScaler canvasScaler = dialogCanvas.GetComponentInChildren<CanvasScaler>();
            // Portrait gives a reference of 1080x1920, and any other orientation gives 1920x1080.
            canvasScaler.referenceResolution = screenOrientation == ScreenOrientation.Portrait ? new Vector2(1080, 1920) : new Vector2(1920, 1080);
            
            dialogController = dialogCanvas.GetComponent<GDPRDialogController>();

            // uGUI needs an EventSystem for input. One is spawned from Resources only when no
            // object named EventSystem exists; if that fails, the dialog is still returned, just
            // without interaction.
            if (GameObject.Find("EventSystem") == null)
            {
                bool isEventSystemSpawned = false;
                var eventSystem = Resources.Load("EventSystem");
                if (eventSystem != null)
                {
                    isEventSystemSpawned = Instantiate(eventSystem) != null;
                }

                if (!isEventSystemSpawned)
                {
                    des.Critical("EventSystem is not exists in scene & we can't load our prefabbed EventSystem. UI won't be interactive.");
                }
            }

            // Must follow the dialogController assignment, since subscribing dereferences it.
            subsribeToDialogEvents();

            return true;
        }

        /// <summary>
        /// Decides whether to show the Notice and Consent dialogs. With terms not accepted and no
        /// original locale (first install), the Notice shows with the flag false. With terms
        /// accepted but no original locale, the Notice shows with the flag true. With terms
        /// accepted and a stored locale, no Notice shows. The method returns whether anything was
        /// queued.
        /// </summary>
        private bool buildDialogQueue(bool localTermsOfServiceStatus, ConsentStatus localConsentStatus, ScreenOrientation screenOrientation)
        {
            bool shouldPrivacySettingShow = localTermsOfServiceStatus && string.IsNullOrEmpty(originalLocale);
            bool shouldNoticeShow = !localTermsOfServiceStatus || string.IsNullOrEmpty(originalLocale);

            bool shouldConsentShow = false;
            
            if (Util.IsEEAUser(currentLocale))
            {
                bool isFirstTime = localConsentStatus == ConsentStatus.NO_RESPONSE;
                bool showedOnce = getConsentShowedOnce();
                bool isAdNetworksChanged = this.isAdNetworksChanged();
                
                // For EEA users the Consent dialog shows on a first answer-less boot when it was
                // never shown; otherwise only when the ad network list changed. Example: DENY,
                // shown once and the same list give false.
                shouldConsentShow = isFirstTime && !showedOnce ? true : isAdNetworksChanged;
                des.Debug("Consent Visibility Status Detection for EEA User: " + shouldConsentShow + " (First Time = " + isFirstTime + ", Showed Once = " + showedOnce + "), Is Ad Network List Changed : " + isAdNetworksChanged);
            }
            
            // The context skip flag overrides every case above, including EEA users.
            shouldConsentShow = shouldConsentShow && !IsConsentDialogSkippingNeeded();

            // A queue is built only when something will show; a false return makes the caller
            // complete the process at once.
            if (shouldNoticeShow || shouldConsentShow)
            {
                GDPRDialogController.DialogQueue queue = dialogController.BuildQueue();

                if (shouldNoticeShow)
                {
                    queue.Add(GDPRDialogController.DialogType.Notice, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO, shouldPrivacySettingShow }
                    });

                    if (shouldPrivacySettingShow)
                    {
                        // Clearing the synced flag makes completeProcess send the terms acceptance
                        // to the server again.
                        setTermsOfServiceStatusSynced(false);
                    }
                }

                if (shouldConsentShow)
                {
                    // Added after the Notice, so the Consent dialog follows it in the queue.
                    queue.Add(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.SHOW_WITH_ALLOW_DENY, true }
                    });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detaches itself from OnQueueCompleted, so a queue rebuilt later does not run it again.
        /// Offline, nothing is synced and the synced flags stay false for a later boot. Consent is
        /// synced only after the terms sync succeeds, or directly when the terms were already
        /// synced; a failed terms request skips the consent sync.
        /// </summary>
        private void completeProcess()
        {
            if (dialogController != null) dialogController.OnQueueCompleted -= completeProcess;

            if (isInternetReachable())
            {
                if (!isTermsOfServiceStatusSynced())
                {
                    var acceptToSRequest = new AcceptToSRESTRequest
                    {
                            AppID = GGApp.AppID,
                            AppVersion = GGApp.AppVersion,
                            Header = null,
                            Platform = GGApp.PlatformStr,
                        SDKVersion = "0.4.0",
                            UserID = userService.GetUserID(),
                            Language = Application.systemLanguage.ToString(),
                        };
                    
                        adapter.AcceptToS(acceptToSRequest, (response, text) =>
                    {
                        setTermsOfServiceStatusSynced(true);
                        syncConsentStatusIfNecessary();
                    }, (response, text) =>
                    {
                        des.Warning("AcceptToSRESTRequest sync wasn't successfull.");
                    });
                }
                else
                {
                    syncConsentStatusIfNecessary();
                }
            }

            // Locale changes on resume are watched only while consent is still open, that is,
            // never shown or unanswered.
            if (!getConsentShowedOnce() || GetConsentStatus() == ConsentStatus.NO_RESPONSE)
            {
                subscribeApplicationPauseNotifier();
            }

            // Deferred to a coroutine, so listeners get the event after this call returns, with
            // the consent status as it is when the coroutine runs.
            delayedCall(0, () =>
            {
                dispatchBootCompleteEvent(GetConsentStatus());
            });
        }
        
        /// <summary>
        /// Stores the terms as accepted; the server is told later by completeProcess.
        /// </summary>
        private void OnTermOfServiceResult(bool accepted)
        {
            setTermsOfServiceStatus(true);
            sendGDPRClientAnalyticsEvent("tos_notice", "accept");
        }

        /// <summary>
        /// Stores the answer and clears the synced flag so the next syncConsentStatusIfNecessary
        /// sends it. It records that consent was shown and saves the current ad network list, so
        /// isAdNetworksChanged stays false until the list changes. It then flushes the persistence
        /// service.
        /// </summary>
        private void OnConsentResult(bool allowed)
        {
            var newConsentStatus = allowed ? ConsentStatus.ACCEPT : ConsentStatus.DENY;
            setConsentStatus(newConsentStatus);
            setConsentStatusSynced(false);
            setConsentShowedOnce(true);
            setLastReadAdNetworks();
            dispatchConsentChangedEvent(newConsentStatus);
            sendGDPRClientAnalyticsEvent("consent_notice", allowed ? "accept" : "deny");

            persistenceService.PersistData();
        }

        /// <summary>
        /// Used from the privacy settings; a changed status is synced at once instead of waiting
        /// for completeProcess. The "ok" step is sent every time, after the on or off step when the
        /// status changed.
        /// </summary>
        private void OnConsentResultWithImmediateSync(bool changed, ConsentStatus consentStatus)
        {
            if (changed)
            {
                setConsentStatusSynced(false);
                setConsentStatus(consentStatus);
                dispatchConsentChangedEvent(consentStatus);

                syncConsentStatusIfNecessary();
                
                sendGDPRClientAnalyticsEvent("change_consent_status",
                                             consentStatus == ConsentStatus.ACCEPT
                                                 ? "consent_on"
                                                 : "consent_off");
            }
            sendGDPRClientAnalyticsEvent("change_consent_status", "ok");
        }

        /// <summary>
        /// Only these five dialog types send a "visible" step; Error, Confirmation and the other
        /// types send nothing here.
        /// </summary>
        private void OnDialogShow(GDPRDialogController.DialogType dialogType)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.PrivacySettings:
                    sendGDPRClientAnalyticsEvent("privacy_settings", "visible");
                    break;
                case GDPRDialogController.DialogType.Notice:
                    sendGDPRClientAnalyticsEvent("tos_notice", "visible");
                    break;
                case GDPRDialogController.DialogType.Consent:
                    sendGDPRClientAnalyticsEvent("consent_notice", "visible");
                    break;
                case GDPRDialogController.DialogType.ShowMyData:
                    sendGDPRClientAnalyticsEvent("show_my_data", "visible");
                    break;
                case GDPRDialogController.DialogType.DeleteMyData:
                    sendGDPRClientAnalyticsEvent("delete_my_data", "visible");
                    break;
            }
        }

        /// <summary>
        /// Only close actions on PrivacySettings and Error send a step.
        /// </summary>
        private void OnDialogHide(GDPRDialogController.DialogType dialogType, bool closeAction)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.PrivacySettings:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("privacy_settings", "close");
                    }
                    break;
                case GDPRDialogController.DialogType.Error:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("error", "close");    
                    }
                    break;
            }
        }

        /// <summary>
        /// The link handlers below all check connectivity first; offline, they show the connection
        /// Error dialog and open nothing.
        /// </summary>
        private void OnPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            Application.OpenURL("http://m.publisher.example/privacy/policy");
        }

        /// <summary>
        /// The analytics step is sent only when online, just before the external page opens.
        /// </summary>
        private void OnTermsOfServiceOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            sendGDPRClientAnalyticsEvent("tos_notice", "terms_of_services");
            Application.OpenURL("http://m.publisher.example/legal/terms-of-service");
        }
        
        /// <summary>
        /// Opens the same privacy policy page as OnPrivacyPolicyOpenRequest.
        /// </summary>
        private void OnGramPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if(ConnectionErrorOccured())
            {
                return;
            }
            
            Application.OpenURL("http://m.publisher.example/privacy/policy");
        }
        
        /// <summary>
        /// Opens the ads legal page in the external browser.
        /// </summary>
        private void OnLegalAdsOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            Application.OpenURL("https://www.publisher.example/legal/ads");
        }

        /// <summary>
        /// Bound to OnDeletedDataResult: after the deleted-data dialog it records the final step
        /// and quits. Offline, it shows the error and the app keeps running.
        /// </summary>
        private void OnDeletedDataRequest()
        {
            if(ConnectionErrorOccured())
            {
                return;
            }
            
            sendGDPRClientAnalyticsEvent("delete_my_data", "ok");
            QuitApplication();
        }

        /// <summary>
        /// Asks the server to start showing personal data for the email. Success moves to the
        /// Confirmation dialog carrying the email for code entry; failure shows Error. The loading
        /// indicator is hidden in both callbacks, and the submit_email step is sent without waiting
        /// for the response.
        /// </summary>
        private void OnShowMyData(string email)
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            dialogController.ShowLoading();

            var showPersonalDataRequest = new ShowPersonalDataRequestRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    Email = email,
                };
            
            adapter.ShowPersonalDataRequest(showPersonalDataRequest, (response, text) =>
            {
                dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object>
                {
                    { DialogOptions.CONFIRMATION_EMAIL, email }
                });
                dialogController.HideLoading();
            }, (response, text) =>
            {
                dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                dialogController.HideLoading();
            });

            sendGDPRClientAnalyticsEvent("show_my_data", "submit_email");
        }

        /// <summary>
        /// Sends the email and the entered code for verification; success shows Success and failure
        /// shows Error, hiding the loading indicator either way.
        /// </summary>
        private void OnConfirmation(string email, string code)
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            dialogController.ShowLoading();

            var verifyEmailRequest = new VerifyEmailForShowPersonalDataRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    EmailVerificationCode = code,
                    Email = email,
                };
            
            adapter.VerifyEmailForShowPersonalData(verifyEmailRequest,
                (response, text) =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
                    dialogController.HideLoading();
                }, (response, text) =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                    dialogController.HideLoading();
                });

            sendGDPRClientAnalyticsEvent("show_my_data", "submit_code");
        }

        /// <summary>
        /// Defers opening the ShowMyData dialog to a coroutine instead of switching dialogs inside
        /// the controller's own event.
        /// </summary>
        private void OnShowMyDataRequest()
        {
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            delayedCall(0, () =>
            {
                dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
            });
        }

        /// <summary>
        /// Makes no server call; it returns the user to the ShowMyData dialog, where submitting an
        /// email goes through OnShowMyData again.
        /// </summary>
        private void OnRequestNewCode(string email)
        {
            sendGDPRClientAnalyticsEvent("show_my_data", "request_new_code");
            
            delayedCall(0, () =>
            {
                dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
            });
        }

        private void OnRequestCode(string email)
        {
            sendGDPRClientAnalyticsEvent("show_my_data", "enter_code");
            
            handleRequestCodeAction(email);
        }

        /// <summary>
        /// A null email fetches the server-side user data: no stored email leads back to ShowMyData
        /// with the enter-email error, a verified email leads to Success, and an unverified one
        /// leads to Confirmation with that email. A non-null email goes straight to Confirmation.
        /// </summary>
        private void handleRequestCodeAction(string email)
        {
            if (email == null) {
                dialogController.ShowLoading();

                var getUserDataRequest = new GetUserDataRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                };

                adapter.GetUserData(getUserDataRequest, (response, text) =>
                    {
                        // A response of another type makes this cast throw InvalidCastException
                        // inside the callback.
                        GetUserDataRESTResponse getUserDataRESTResponse = (GetUserDataRESTResponse) response;
                        if (getUserDataRESTResponse.userdata == null ||
                            !getUserDataRESTResponse.userdata.ContainsKey("email") ||
                            getUserDataRESTResponse.userdata["email"] == null)
                        {
                            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData,
                                new Dictionary<DialogOptions, object>()
                                {
                                    {DialogOptions.SHOW_ENTER_EMAIL_ERROR, true}
                                });
                            dialogController.HideLoading();
                            return;
                        }

                        // The stored flag must be a boxed bool; any other type makes the unboxing
                        // throw.
                        if (getUserDataRESTResponse.userdata.ContainsKey("emailIsVerified") &&
                            (bool) getUserDataRESTResponse.userdata["emailIsVerified"])
                        {
                            dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
                            dialogController.HideLoading();
                            return;
                        }

                        dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation,
                            new Dictionary<DialogOptions, object>()
                            {
                                {DialogOptions.CONFIRMATION_EMAIL, getUserDataRESTResponse.userdata["email"].ToString()}
                            });
                        dialogController.HideLoading();
                    },
                    (response, text) =>
                    {
                        dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                        dialogController.HideLoading();
                    });
            }

            else
            {
                delayedCall(0, () =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation,
                        new Dictionary<DialogOptions, object>()
                            { { DialogOptions.CONFIRMATION_EMAIL, email } });
                });
            }
        }

        /// <summary>
        /// First of the two delete confirmations; a false answer is ignored and true moves on to
        /// the second confirmation dialog.
        /// </summary>
        private void OnDeleteDataRequest(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_first");
            
            delayedCall(0, () =>
            {
                dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyDataConfirmation);
            });
        }

        /// <summary>
        /// Second confirmation. After the server accepts, it resets the terms and consent locally
        /// so the next boot starts from the Notice again, runs the device-data callback, shows
        /// DeletedData and schedules a quit.
        /// </summary>
        private void OnDeleteDataConfirmedRequest(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            
            if (ConnectionErrorOccured())
            {
                return;
            }
            
            dialogController.ShowLoading();

            var deletePersonalDataRequest = new DeletePersonalDataRequestRESTRequest
            {
                AppID = GGApp.AppID,
                                AppVersion = GGApp.AppVersion,
                                Header = null,
                                Platform = GGApp.PlatformStr,
                                SDKVersion = "0.4.0",
                                UserID = userService.GetUserID(),
                                Language = Application.systemLanguage.ToString(),
                            };
            
                            adapter.DeletePersonalDataRequest(deletePersonalDataRequest, (response, text) =>
                            {
                                setTermsOfServiceStatus(false);
                                setConsentStatus(ConsentStatus.NO_RESPONSE);
                                sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_second");

                                // Clear Local Descriptors
                                if (onDeleteDataFromDevice != null)
                                {
                                    onDeleteDataFromDevice();
                                }
                                
                                // Uses scaled time through delayedCall, so the 10 seconds do not
                                // pass while Time.timeScale is 0; the DeletedData result can quit
                                // earlier through OnDeletedDataRequest.
                                delayedCall(10f, QuitApplication);

                                delayedCall(0, () =>
                                {
                                    dialogController.ShowDialog(GDPRDialogController.DialogType.DeletedData);
                                });
                            }, (response, text) =>
                            {
                                dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                                dialogController.HideLoading();
                            });
        }

        /// <summary>
        /// Acts only on resume (pauseStatus false). If the locale changed, the old current locale
        /// becomes the original and both are stored. The queue is rebuilt with the terms treated as
        /// accepted and a non-empty original, so only the Consent dialog can be queued, and only
        /// when IsEEAUser holds for the new locale.
        /// </summary>
        private void OnApplicationPauseStatus(bool pauseStatus)
        {
            if (pauseStatus)
            {
                return;
            }

            string updatedLocale = AppSettings.CurrentLocale;
            if (currentLocale != updatedLocale)
            {
                originalLocale = currentLocale;
                currentLocale = updatedLocale;
                setLastLocale(currentLocale);
                setOriginalLocale(originalLocale);

                if (buildDialogQueue(true, GetConsentStatus(), screenOrientation))
                {
                    dialogController.Dequeue();
                }
            }
        }

        /// <summary>
        /// Each call adds every handler once more, so createDialog must run only once per
        /// controller to avoid duplicate calls.
        /// </summary>
        private void subsribeToDialogEvents()
        {
            // Queue
            dialogController.OnQueueCompleted += completeProcess;

            // Data flow related
            dialogController.OnTermOfServiceResult += OnTermOfServiceResult;
            dialogController.OnConsentResult += OnConsentResult;
            dialogController.OnShowMyData += OnShowMyData;
            dialogController.OnConfirmation += OnConfirmation;
            dialogController.OnRequestCode += OnRequestCode;
            dialogController.OnRequestNewCode += OnRequestNewCode;

            dialogController.OnShowMyDataRequest += OnShowMyDataRequest;
            dialogController.OnDeleteDataRequest += OnDeleteDataRequest;
            dialogController.OnDeleteDataConfirmedRequest += OnDeleteDataConfirmedRequest;

            dialogController.OnConsentResultWithImmediateSync += OnConsentResultWithImmediateSync;

            // Analytics - Open - Close - Visible
            dialogController.OnShow += OnDialogShow;
            dialogController.OnHide += OnDialogHide;

            // Legal
            dialogController.OnPrivacyPolicyOpenRequest += OnPrivacyPolicyOpenRequest;
            dialogController.OnTermsOfServiceOpenRequest += OnTermsOfServiceOpenRequest;
            dialogController.OnDeletedDataResult += OnDeletedDataRequest;

            dialogController.OnGramPrivacyPolicyOpenRequest += OnGramPrivacyPolicyOpenRequest;
            dialogController.OnLegalAdsOpenRequest += OnLegalAdsOpenRequest;
        }

        /// <summary>
        /// Removes the same handlers that subsribeToDialogEvents adds, one for one.
        /// </summary>
        private void unsubsribeToDialogEvents()
        {
            // Queue
            dialogController.OnQueueCompleted -= completeProcess;

            // Data flow related
            dialogController.OnTermOfServiceResult -= OnTermOfServiceResult;
            dialogController.OnConsentResult -= OnConsentResult;
            dialogController.OnShowMyData -= OnShowMyData;
            dialogController.OnConfirmation -= OnConfirmation;
            dialogController.OnRequestCode -= OnRequestCode;
            dialogController.OnRequestNewCode -= OnRequestNewCode;

            dialogController.OnShowMyDataRequest -= OnShowMyDataRequest;
            dialogController.OnDeleteDataRequest -= OnDeleteDataRequest;
            dialogController.OnDeleteDataConfirmedRequest -= OnDeleteDataConfirmedRequest;

            dialogController.OnConsentResultWithImmediateSync -= OnConsentResultWithImmediateSync;

            // Analytics - Open - Close - Visible
            dialogController.OnShow -= OnDialogShow;
            dialogController.OnHide -= OnDialogHide;

            // Legal
            dialogController.OnPrivacyPolicyOpenRequest -= OnPrivacyPolicyOpenRequest;
            dialogController.OnTermsOfServiceOpenRequest -= OnTermsOfServiceOpenRequest;
            dialogController.OnDeletedDataResult -= OnDeletedDataRequest;
            
            dialogController.OnGramPrivacyPolicyOpenRequest -= OnGramPrivacyPolicyOpenRequest;
            dialogController.OnLegalAdsOpenRequest -= OnLegalAdsOpenRequest;
        }

        #endregion
        
        #region HELPERS

        /// <summary>
        /// Any reachability other than NotReachable, carrier or local network, counts as online;
        /// the server itself is not probed.
        /// </summary>
        private bool isInternetReachable()
        {
            return !NetworkReachability.NotReachable.Equals(Application.internetReachability);
        }

        /// <summary>
        /// Does nothing when already synced. NO_RESPONSE sends nothing and leaves the flag false.
        /// The flag is set only in success callbacks, so a failed request is retried on a later
        /// call.
        /// </summary>
        private void syncConsentStatusIfNecessary()
        {
            if (isConsentStatusSynced())
            {
                return;
            }

            des.Debug("[GDPR] Syncing Consent Status : " + (ConsentStatus)this.GetConsentStatus());

            ConsentStatus localConsentStatus = this.GetConsentStatus();

            if (localConsentStatus == ConsentStatus.ACCEPT) 
            {
                var acceptConsentRequest = new AcceptConsentRESTRequest
                {
                    AppID = GGApp.AppID,
                                    AppVersion = GGApp.AppVersion,
                                    Header = null,
                                    Platform = GGApp.PlatformStr,
                                    SDKVersion = "0.4.0",
                                    UserID = userService.GetUserID(),
                                    Language = Application.systemLanguage.ToString(),
                                    Locale = getLastLocale(),
                                };
                
                                adapter.AcceptConsent(acceptConsentRequest, (response, text) =>
                                {
                                    des.Debug("[GDPR] Accept Consent Sync Succeed");
                                    setConsentStatusSynced(true);
                                }, (response, text) =>
                                {
                                    des.Warning("AcceptConsent sync failed.");
                                });
                            }
                            else if (localConsentStatus == ConsentStatus.DENY)
                            {
                                var denyConsentRequest = new DenyConsentRESTRequest
                {
                    AppID = GGApp.AppID,
                                    AppVersion = GGApp.AppVersion,
                                    Header = null,
                                    Platform = GGApp.PlatformStr,
                                    SDKVersion = "0.4.0",
                                    UserID = userService.GetUserID(),
                                    Language = Application.systemLanguage.ToString(),
                                    Locale = getLastLocale(),
                                };
                
                                adapter.DenyConsent(denyConsentRequest, (response, text) =>
                                {
                                    des.Debug("[GDPR] Deny Consent Sync Succeed");
                                    setConsentStatusSynced(true);
                                }, (response, text) =>
                                {
                                    des.Warning("DenyConsent sync failed.");
                                });
            }
        }

        /// <summary>
        /// Returns false at once when the list was already checked for this app version. With no
        /// bundled list it returns false; with no saved list it returns true. Otherwise it parses
        /// both lists and compares them with AdNetworkList.Equals, storing the app version on a
        /// match. Example: stored version "1.2" and app version "1.2" return false without loading
        /// any file.
        /// </summary>
        private bool isAdNetworksChanged()
        {
            string lastNetworkListCheckedAppVersion = getLastNetworkListCheckedAppVersion();

            if (!string.IsNullOrEmpty(lastNetworkListCheckedAppVersion) &&
                GGApp.AppVersion.Equals(lastNetworkListCheckedAppVersion))
            {
                return false;
            }

            string currentNetworkListJson = getLastReadAdNetworkList();
            TextAsset NetworkListJsonText = Resources.Load<TextAsset>("NetworkList");

            if (NetworkListJsonText == null)
            {
                des.Debug("[GDPR] Generated network list is null");
                return false;
            }
            
            if (string.IsNullOrEmpty(currentNetworkListJson))
            {
                des.Debug("[GDPR] Last read network list is empty");
                return true;
            }

            AdNetworkList oldList = JsonUtility.FromJson<AdNetworkList>(currentNetworkListJson);
            AdNetworkList newList = JsonUtility.FromJson<AdNetworkList>(NetworkListJsonText.text);

            bool isEqual = oldList.Equals(newList);
            if (isEqual)
            {
                setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
            }

            return !isEqual;
        }

        /// <summary>
        /// Saves the bundled list and the current app version, so isAdNetworksChanged returns false
        /// early for this version.
        /// </summary>
        private void setLastReadAdNetworks()
        {
            TextAsset NetworkListJsonText = Resources.Load<TextAsset>("NetworkList");

            if (NetworkListJsonText == null)
            {
                 des.Debug("[GDPR] Network list is null");
                 return;
            }

            des.Debug("[GDPR] Last read ad network list saved");
            setLastReadAdNetworkList(NetworkListJsonText.text);
            setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
        }
        
        private void setTimeScale(float i_timeScale)
        {
            Time.timeScale = i_timeScale;
        }
        
        /// <summary>
        /// The accessors below map each piece of state to a fixed persistence key; getters without
        /// a default return whatever the persistence service gives for a missing key.
        /// </summary>
        private void setTermsOfServiceStatus(bool i_status)
        {
            persistenceService.SetBool("data_policy_terms_of_services_status", i_status, true);
        }
        
        private bool getTermsOfServiceStatus()
        {
            return persistenceService.GetBool("data_policy_terms_of_services_status");
        }

        private void setConsentStatus(ConsentStatus i_status)
        {
            persistenceService.SetInt("data_policy_consent_status", (int)i_status, true);
        }
        
        private void setTermsOfServiceStatusSynced(bool i_status)
        {
            persistenceService.SetBool("terms_of_services_status_synced", i_status, true);
        }

        private bool isTermsOfServiceStatusSynced()
        {
            return persistenceService.GetBool("terms_of_services_status_synced");
        }
        
        private void setConsentStatusSynced(bool i_status)
        {
            persistenceService.SetBool("consent_status_synced", i_status, true);	
        }
        
        private bool isConsentStatusSynced()
        {
            return persistenceService.GetBool("consent_status_synced");	
        }
        
        private void setOriginalLocale(string i_locale)
        {
            persistenceService.SetString("data_policy_original_locale", i_locale);
        }

        public string getOriginalLocale()
        {
            return persistenceService.GetString("data_policy_original_locale");
        }

        private void setLastLocale(string i_locale)
        {
            persistenceService.SetString("data_policy_last_locale", i_locale);
        }

        public string getLastLocale()
        {
            return persistenceService.GetString("data_policy_last_locale");
        }

        private void setConsentShowedOnce(bool i_value)
        {
            persistenceService.SetBool("data_policy_consent_showed_once", i_value);
        }

        public bool getConsentShowedOnce()
        {
            return persistenceService.GetBool("data_policy_consent_showed_once");
        }

        private void setLastReadAdNetworkList(string i_adNetworkListJson)
        {
            persistenceService.SetString("consent_last_read_ad_network_list", i_adNetworkListJson);
        }

        private string getLastReadAdNetworkList()
        {
            return persistenceService.GetString("consent_last_read_ad_network_list", string.Empty);
        }

        private void setLastNetworkListCheckedAppVersion(string i_appVersion)
        {
            persistenceService.SetString("consent_last_controlled_app_version_network_list", i_appVersion);
        }

        private string getLastNetworkListCheckedAppVersion()
        {
            return persistenceService.GetString("consent_last_controlled_app_version_network_list");
        }

        /// <summary>
        /// Listeners read the consent status as an int under this exact key, together with the SDK
        /// version.
        /// </summary>
        private static void dispatchBootCompleteEvent(ConsentStatus i_consentStatus)
        {
            string eventID = "gdpr-boot-complete";

            var eventData = new Dictionary<string, object>
            {
                {"gdpr-boot-complete-payload-concent-status", (int) (i_consentStatus)},
                {"sdk_version", "0.4.0"}
            };

            EventDispatcher.DispatchEvent(eventID, eventData);
        }
        
        /// <summary>
        /// Same payload layout as the boot event, but under the consent-change key.
        /// </summary>
        private static void dispatchConsentChangedEvent(ConsentStatus i_consentStatus)
        {
            string eventID = "gdpr-consent-change";

            var eventData = new Dictionary<string, object>
            {
                {"gdpr-consent-change-payload-concent-status", (int) (i_consentStatus)},
                {"sdk_version", "0.4.0"}
            };

            EventDispatcher.DispatchEvent(eventID, eventData);
        }

        /// <summary>
        /// Waits in unscaled real time, unlike delayedActionWithRegularWait, which delayedCall
        /// uses.
        /// </summary>
        private static IEnumerator delayedAction(float i_delay, Action i_action)
        {
            yield return new WaitForSecondsRealtime(i_delay);

            i_action();
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so the delay stretches or stops with Time.timeScale.
        /// </summary>
        private static IEnumerator delayedActionWithRegularWait(float i_delay, Action i_action)
        {
            yield return new WaitForSeconds(i_delay);

            i_action();
        }

        /// <summary>
        /// Every funnel event carries type, step and SDK version under the single event name
        /// gdpr_funnel.
        /// </summary>
        private void sendGDPRClientAnalyticsEvent(string i_type, string i_step)
        {
            if (analyticsService == null)
            {
                des.Critical("Service dependency did not work");
                return;
            }
            
            analyticsService.TrackEvent("gdpr_funnel", new Dictionary<string, string>()
            {
                {"type",            i_type},
                {"step",            i_step},
                {"sdk_version",     "0.4.0"},
            });
        }
        
        private void QuitApplication()
        {
            Application.Quit();
        }
        /// <summary>
        /// Starts the coroutine through SceneAttachment; a delay of 0 still defers the callback
        /// until the coroutine resumes, after the current call returns.
        /// </summary>
        private void delayedCall(float amount, Action callback)
        {
            SceneAttachment.AttachCoroutine(delayedActionWithRegularWait(amount, callback));
        }

        /// <summary>
        /// Returns true when offline and schedules the connection Error dialog. If a Notice or
        /// Consent dialog is current, it is first passed to PromoteCurrentIntoQueue. Callers return
        /// early on true.
        /// </summary>
        private bool ConnectionErrorOccured()
        {
            if (!isInternetReachable())
            {
                delayedCall(0, () =>
                {
                    if (dialogController.CurrentDialogType == GDPRDialogController.DialogType.Notice ||
                        dialogController.CurrentDialogType == GDPRDialogController.DialogType.Consent)
                    {
                        dialogController.PromoteCurrentIntoQueue();
                    }
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error,
                        new Dictionary<DialogOptions, object>()
                            { { DialogOptions.CONNECTION_ERROR, true } });
                });
                return true;
            }

            return false;
        }
        
        #endregion
    }
}
