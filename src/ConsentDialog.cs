/*
 * Shows the ad-personalisation consent dialog in one of two modes chosen by the caller. In one, an
 * accept/deny footer's buttons report the decision directly. In the other, an OK footer goes with
 * an on/off switch whose pending value is reported when OK is pressed. RequestShow reads the
 * current status from the options, while the switch handler only records a work-in-progress status
 * and updates the label. Every outcome goes back through the dialog controller, which also
 * receives an accept result from Awake, so the controller must be set before the object first
 * becomes active.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsentDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI consentTitle;
    [SerializeField] private TextMeshProUGUI consentBody;
    [SerializeField] private GameObject footerAllowDeny;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button denyButton;
    [SerializeField] private GameObject footerOk;
    [SerializeField] private Button okButton;
    [SerializeField] private Button consentChangeStatusButton;
    [SerializeField] private Text consentStatusTitle;

    private GDPRDialogController dialogController;
    private ConsentStatus consentStatus;
    private ConsentStatus? wipConsentStatus = null;

    void Awake()
    {
        Retranslate();
        acceptButton.onClick.AddListener(OnAccept);
        denyButton.onClick.AddListener(OnDeny);
        consentChangeStatusButton.GetComponent<SwitchButton>().onToggle += OnConsentStatusChange;
        okButton.onClick.AddListener(OnOk);
        // Adds a fitter only when the body lacks one, sizing it to its preferred height. Pinning
        // the anchors and pivot to the top makes the body grow downward from its top edge.
        if (!consentBody.GetComponent<ContentSizeFitter>()){
            var contentBodyContentSizeFitter = consentBody.gameObject.AddComponent<ContentSizeFitter>();
            contentBodyContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            RectTransform rectTransform = contentBodyContentSizeFitter.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 1);
            rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 1);
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 1);
        }

        OnAccept(); //Allow by default
    }

    public void Retranslate() {
        if (Translator.Instance.NeedsCustomFont){
            var customFont = Translator.Instance.GetCustomFontAsset();
            consentTitle.font = customFont;
            consentBody.font = customFont;
        }

        consentTitle.text = Translator.Instance.GetPhrase("Consent_Title");
        // The order of the two Replace calls matters. The first turns privacyPolicyLink into
        // gramPrivacyPolicyLink and the second turns that into legalAds, so both link ids end up
        // as legalAds. The extra literal fills argument {0} through string.Format.
        consentBody.text = Translator.Instance.GetPhrase("Consent_Body", "Wellezo").Replace("<link=\"privacyPolicyLink\">", "<link=\"gramPrivacyPolicyLink\">").Replace("<link=\"gramPrivacyPolicyLink\">", "<link=\"legalAds\">");
        acceptButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Accept");
        denyButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Deny");
        okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Ok");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, System.Object> options = null)
    {
        var showWithAllowDeny = options != null && options.ContainsKey(DialogOptions.SHOW_WITH_ALLOW_DENY) && (bool)options[DialogOptions.SHOW_WITH_ALLOW_DENY];
        // Without options or a CONSENT_STATUS entry the status is NO_RESPONSE, which the label
        // shows as off.
        consentStatus = options == null || !options.ContainsKey(DialogOptions.CONSENT_STATUS) ? ConsentStatus.NO_RESPONSE : (ConsentStatus)options[DialogOptions.CONSENT_STATUS];
        setConsentStatusText(consentStatus);
        // Only ACCEPT turns the switch on here.
        if (consentStatus == ConsentStatus.ACCEPT){
            consentChangeStatusButton.GetComponent<SwitchButton>().IsChecked = true;
        }
        // Cleared after the switch is set, so if setting IsChecked raises onToggle, the value
        // recorded by that call is discarded and OK reports the original status.
        wipConsentStatus = null;
        footerAllowDeny.SetActive(showWithAllowDeny);
        footerOk.SetActive(!showWithAllowDeny);
        gameObject.SetActive(true);
        return true;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType() {
        return GDPRDialogController.DialogType.Consent;
    }

    private void OnAccept() {
        dialogController.HideDialogWithConsentResult(true);
    }

    private void OnDeny() {
        dialogController.HideDialogWithConsentResult(false);
    }

    private void OnOk() {
        // Reports a change only when the switch ended on a different status. Shown with DENY and
        // toggled on gives (true, ACCEPT); toggled on and off again leaves DENY and gives (false,
        // DENY).
        if (wipConsentStatus.HasValue && wipConsentStatus.Value != consentStatus) {
            dialogController.HideDialogWithConsentResultWithImmediateSync(true, wipConsentStatus.Value);
            wipConsentStatus = null;
        } else {
            dialogController.HideDialogWithConsentResultWithImmediateSync(false, consentStatus);
        }
    }

    private void setConsentStatusText(ConsentStatus consentStatus) {
        // Any status other than ACCEPT, including NO_RESPONSE, shows the off phrase.
        consentStatusTitle.GetComponentInChildren<Text>().text = consentStatus == ConsentStatus.ACCEPT ? Translator.Instance.GetPhrase("Consent_On") : Translator.Instance.GetPhrase("Consent_Off");
    }

    private void OnConsentStatusChange(bool isChecked) {
        wipConsentStatus = isChecked ? ConsentStatus.ACCEPT : ConsentStatus.DENY;
        setConsentStatusText((ConsentStatus) wipConsentStatus);
    }
}
