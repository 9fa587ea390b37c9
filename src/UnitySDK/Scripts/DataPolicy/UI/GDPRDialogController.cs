/*
 * Shows one data-policy dialog at a time from a fixed set of scene objects and turns user choices
 * into events for outside code. ShowDialog asks the dialog's IGDPRControllerAware component
 * whether it may show. HideDialog asks the component whether it may hide, raises OnHide, then
 * pulls the next entry from a lazily built DialogQueue. Each HideDialogWith... method raises its
 * event before hiding, so subscribers see a result before the next queued dialog appears.
 * HideLoading and HideDialog each deactivate the controller's own GameObject only when the other
 * is not in use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BrataRen.Framework.Services.DataPolicy.UI;

public class GDPRDialogController : MonoBehaviour
{
    /// <summary>
    /// One reference per DialogType other than None, mapped by GetGameObject; Awake calls
    /// GetComponent on each of them.
    /// </summary>
    [SerializeField] private GameObject overlay;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private GameObject noticeDialog;
    [SerializeField] private GameObject consentDialog;
    [SerializeField] private GameObject privacySettingsDialog;
    [SerializeField] private GameObject showMyDataDialog;
    [SerializeField] private GameObject confirmationDialog;
    [SerializeField] private GameObject successDialog;
    [SerializeField] private GameObject deleteMyDataDialog;
    [SerializeField] private GameObject deleteMyDataConfirmationDialog;
    [SerializeField] private GameObject deletedDataDialog;
    [SerializeField] private GameObject errorDialog;

    /// <summary>
    /// Set together: a type of None means no dialog is current.
    /// </summary>
    private GameObject currentDialog;
    private DialogType currentDialogType;

    private DialogQueue queue;

    public BrataRen.Framework.Services.DataPolicy.GDPRClientService ClientService { get; internal set; }

    /// <summary>
    /// Arguments of the last ShowDialog call, kept so PutCurrentIntoQueue and
    /// PromoteCurrentIntoQueue can queue the current dialog again with the same options and onLoad.
    /// </summary>
    private Dictionary<DialogOptions, object> currentDialogOptions;
    private Action currentDialogOnLoad;

    public DialogType CurrentDialogType { 
        get {
            return currentDialogType;
        }
    }

    public event Action OnQueueCompleted;
    public event Action<bool> OnTermOfServiceResult;
    public event Action<bool> OnConsentResult;
    public event Action<bool, BrataRen.Framework.Services.DataPolicy.ConsentStatus> OnConsentResultWithImmediateSync;
    public event Action<string> OnShowMyData;
    public event Action<string, string> OnConfirmation;
    public event Action<string> OnRequestCode;
    public event Action<string> OnRequestNewCode;
    public event Action OnShowMyDataRequest;
    public event Action<bool> OnDeleteDataConfirmedRequest;
    public event Action<bool> OnDeleteDataRequest;
    public event Action OnDeletedDataResult;
    public event Action<DialogType> OnShow;
    public event Action<DialogType, bool> OnHide;

    public event Action<DialogType> OnTermsOfServiceOpenRequest;
    public event Action<DialogType> OnPrivacyPolicyOpenRequest;
    public event Action<DialogType> OnGramPrivacyPolicyOpenRequest;
    public event Action<DialogType> OnLegalAdsOpenRequest;

    public enum DialogType
    {
        None,
        Notice,
        Consent,
        PrivacySettings,
        ShowMyData,
        Confirmation,
        Success,
        DeleteMyData,
        DeleteMyDataConfirmation,
        DeletedData,
        Error
    }

    private void Awake()
    {
        // None is skipped because GetGameObject has no object for it.
        foreach (DialogType dialogType in Enum.GetValues(typeof(DialogType)) as DialogType[])
        {
            if (dialogType == DialogType.None) continue;

            IGDPRControllerAware dialog = GetGameObject(dialogType).GetComponent<IGDPRControllerAware>();
            if (dialog != null) dialog.SetGDPRDialogController(this);
        }
    }

    /// <summary>
    /// Rejects null; the internal setter on ClientService is the only other way to assign it.
    /// </summary>
    public void SetClientService(BrataRen.Framework.Services.DataPolicy.GDPRClientService clientService)
    {
        if (clientService == null)
        {
            throw new ArgumentNullException("clientService");
        }

        ClientService = clientService;
    }

    /// <summary>
    /// Activates the controller as well as the indicator, so loading can be shown when no dialog is
    /// open.
    /// </summary>
    public void ShowLoading()
    {
        gameObject.SetActive(true);
        loadingIndicator.SetActive(true);
    }

    public void HideLoading()
    {
        loadingIndicator.SetActive(false);
        if (currentDialog == null) gameObject.SetActive(false);
    }

    public void ShowDialog(DialogType dialogType, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
    {
        // A repeat request for the showing type is ignored, so new options for that same type are
        // not applied.
        if (currentDialogType == dialogType)
        {
            return;
        }

        // The previous dialog is switched off directly, without RequestHide, without OnHide and
        // without advancing the queue.
        if (currentDialog != null) {
            currentDialog.SetActive(false);
            currentDialog = null;
            currentDialogType = DialogType.None;
        }

        currentDialog = GetGameObject(dialogType);
        currentDialogType = dialogType;

        // Stored before RequestShow is asked, so they are kept even if the dialog refuses.
        currentDialogOptions = options;
        currentDialogOnLoad = onLoad;


        if (currentDialog != null)
        {
            IGDPRControllerAware dialog = currentDialog.GetComponent<IGDPRControllerAware>();
            // If RequestShow returns false, the current type stays set but the controller is not
            // activated, onLoad is not run and OnShow is not raised.
            if (dialog.RequestShow(options))
            {
                gameObject.SetActive(true);//needs to be called outside requestshow, since the dialog handles settings its own transition object still.
                if (onLoad != null) onLoad();
                if (OnShow != null) OnShow(dialog.GetDialogType());
            }

        }
    }

    public void HideDialog(bool closeAction = false)
    {
        // Nothing showing makes this a no-op, which also means the queue is not advanced.
        if (currentDialogType == DialogType.None) return;

        IGDPRControllerAware dialog = currentDialog.GetComponent<IGDPRControllerAware>();
        // A dialog that refuses to hide leaves all state unchanged and the queue is not advanced.
        if (!dialog.RequestHide()) return;

        if (OnHide != null) OnHide(dialog.GetDialogType(), closeAction);

        // Keeps the controller active while the loading indicator is still visible.
        if (!loadingIndicator.activeSelf) gameObject.SetActive(false);
        currentDialog = null;
        currentDialogType = DialogType.None;

        // State is cleared first; otherwise a queued dialog of the same type would hit the early
        // return in ShowDialog.
        Dequeue();
    }

    /// <summary>
    /// Appends the showing dialog to the end of the queue without hiding it.
    /// </summary>
    public void PutCurrentIntoQueue()
    {
        BuildQueue().Add(currentDialogType, currentDialogOptions,currentDialogOnLoad);
    }

    /// <summary>
    /// Inserts at the front. Example: with Notice showing, calling this and then ShowDialog(Error)
    /// switches Notice off. When Error is hidden, Dequeue shows Notice again with its original
    /// options.
    /// </summary>
    public void PromoteCurrentIntoQueue()
    {
        BuildQueue().Promote(currentDialogType, currentDialogOptions, currentDialogOnLoad);
    }

    /// <summary>
    /// The event fires before HideDialog, so it has fired even if the dialog then refuses to hide.
    /// </summary>
    public void HideDialogWithTermsOfServiceResult(bool accepted)
    {
        if (OnTermOfServiceResult != null) OnTermOfServiceResult(accepted);

        HideDialog();
    }

    public void HideDialogWithConsentResult(bool allowed)
    {
        if (OnConsentResult != null) OnConsentResult(allowed);

        HideDialog();
    }

    public void HideDialogWithConsentResultWithImmediateSync(bool changed, BrataRen.Framework.Services.DataPolicy.ConsentStatus status)
    {
        if (OnConsentResultWithImmediateSync != null) OnConsentResultWithImmediateSync(changed, status);

        HideDialog();
    }

    public void HideDialogWithShowMyDataResult(string email)
    {
        if (OnShowMyData != null) OnShowMyData(email);

        HideDialog();
    }

    public void HideDialogWithConfirmationResult(string email, string code)
    {
        if (OnConfirmation != null) OnConfirmation(email, code);

        HideDialog();
    }

    public void HideDialogWithNewCodeRequest(string email)
    {
        if (OnRequestNewCode != null) OnRequestNewCode(email);

        HideDialog();
    }

    public void HideDialogWithEnterCodeRequest(string email)
    {
        if (OnRequestCode != null) OnRequestCode(email);

        HideDialog();
    }

    public void HideDialogWithShowMyDataRequest()
    {
        if (OnShowMyDataRequest != null) OnShowMyDataRequest();

        HideDialog();
    }

    public void HideDialogWithDeleteMyDataResult(bool confirmed)
    {
        if (OnDeleteDataConfirmedRequest != null) OnDeleteDataConfirmedRequest(confirmed);

        HideDialog();
    }

    public void HideDialogWithDeleteMyDataRequestResult(bool confirmed)
    {
        if (OnDeleteDataRequest != null) OnDeleteDataRequest(confirmed);

        HideDialog();
    }

    public void HideDialogWithDeletedDataResult()
    {
        if (OnDeletedDataResult != null) OnDeletedDataResult();

        HideDialog();
    }

    /// <summary>
    /// Created once and reused; the returned queue allows chaining. Example:
    /// BuildQueue().Add(Notice).Add(Consent) followed by Dequeue() shows Notice, and hiding Notice
    /// shows Consent.
    /// </summary>
    public DialogQueue BuildQueue()
    {
        if (queue == null) queue = new DialogQueue(this);
        return queue;
    }

    public DialogType Dequeue()
    {
        // With no queue built, returns None without raising OnQueueCompleted.
        if (queue == null) return DialogType.None;

        DialogType result = queue.DequeueAndShow();
        // Raised on every Dequeue that finds the queue empty, so each later HideDialog raises it
        // again.
        if (result == DialogType.None && OnQueueCompleted != null) OnQueueCompleted();
        return result;
    }

    /// <summary>
    /// These four methods pass link-open requests from dialogs to subscribers, tagged with the
    /// requesting dialog's type.
    /// </summary>
    public void HandleTermsOfServiceOpenRequest(DialogType dialogType)
    {
        if (OnTermsOfServiceOpenRequest != null) OnTermsOfServiceOpenRequest(dialogType);
    }

    public void HandlePrivacyPolicyOpenRequest(DialogType dialogType)
    {
        if (OnPrivacyPolicyOpenRequest != null) OnPrivacyPolicyOpenRequest(dialogType);
    }

    public void HandleGramPrivacyPolicyOpenRequest(DialogType dialogType)
    {
        if (OnGramPrivacyPolicyOpenRequest != null) OnGramPrivacyPolicyOpenRequest(dialogType);
    }

    public void HandleLegalAdsOpenRequest(DialogType dialogType)
    {
        if (OnLegalAdsOpenRequest != null) OnLegalAdsOpenRequest(dialogType);
    }

    /// <summary>
    /// Returns null for None, which has no case.
    /// </summary>
    public GameObject GetGameObject(DialogType dialogType)
    {
        GameObject gameObject = null;

        switch (dialogType)
        {
            case DialogType.Notice:
                gameObject = noticeDialog;
                break;
            case DialogType.Consent:
                gameObject = consentDialog;
                break;
            case DialogType.PrivacySettings:
                gameObject = privacySettingsDialog;
                break;
            case DialogType.ShowMyData:
                gameObject = showMyDataDialog;
                break;
            case DialogType.Confirmation:
                gameObject = confirmationDialog;
                break;
            case DialogType.Success:
                gameObject = successDialog;
                break;
            case DialogType.DeleteMyData:
                gameObject = deleteMyDataDialog;
                break;
            case DialogType.DeleteMyDataConfirmation:
                gameObject = deleteMyDataConfirmationDialog;
                break;
            case DialogType.DeletedData:
                gameObject = deletedDataDialog;
                break;
            case DialogType.Error:
                gameObject = errorDialog;
                break;
        }

        return gameObject;
    }

    /// <summary>
    /// A single queue entry that either replays ShowDialog with stored options and onLoad, or hands
    /// the controller to a callback that decides what to show.
    /// </summary>
    private class QueueStack
    {
        private GDPRDialogController dialogController;

        private DialogType type;
        private Dictionary<DialogOptions, object> options;
        private Action<GDPRDialogController> callback;
        private Action onLoad;

        public QueueStack(DialogType i_type, Dictionary<DialogOptions, object> i_options = null, Action i_onLoad = null)
        {
            type = i_type;
            options = i_options;
            onLoad = i_onLoad;
        }

        /// <summary>
        /// The callback form leaves options and onLoad null.
        /// </summary>
        public QueueStack(DialogType i_type, Action<GDPRDialogController> i_callback)
        {
            type = i_type;
            callback = i_callback;
        }

        public DialogType DialogType { 
            get {
                return type;
            }
        }

        public void Show(GDPRDialogController i_dialogController)
        {
            // The callback wins when present; the stored type is then only what DialogType
            // reports.
            if (callback != null) callback(i_dialogController);
            else i_dialogController.ShowDialog(type, options, onLoad);
        }
    }

    /// <summary>
    /// An ordered list of entries, where Add appends and Promote inserts at index 0.
    /// </summary>
    public class DialogQueue
    {
        private GDPRDialogController dialogController;

        private List<QueueStack> stack = new List<QueueStack>();

        public DialogQueue(GDPRDialogController i_dialogController)
        {
            dialogController = i_dialogController;
        }

        public DialogQueue Add(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
        {
            stack.Add(new QueueStack(type, options,onLoad));
            return this;
        }

        public DialogQueue Add(DialogType type, Action<GDPRDialogController> callback)
        {
            stack.Add(new QueueStack(type, callback));
            return this;
        }

        public DialogQueue Promote(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
        {
            stack.Insert(0, new QueueStack(type, options, onLoad));
            return this;
        }

        public DialogQueue Promote(DialogType type, Action<GDPRDialogController> callback)
        {
            stack.Insert(0, new QueueStack(type, callback));
            return this;
        }

        public DialogType DequeueAndShow()
        {
            // An empty list gives None, which Dequeue treats as completion.
            if (stack.Count == 0) return DialogType.None;
            QueueStack current = stack[0];
            // The entry is removed before Show, so a callback that hides or dequeues works on the
            // remaining entries.
            stack.RemoveAt(0);
            current.Show(dialogController);
            // Returns the entry's type even if ShowDialog returned early or the dialog refused, so
            // a non-None result does not prove the dialog is visible.
            return current.DialogType;
        }
    }
}
