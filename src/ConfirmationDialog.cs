/*
 * Shows a dialog that collects the confirmation code for an email address supplied by the caller,
 * then hands the email and code to the dialog controller. RequestShow refuses to open without an
 * email and redirects to the ShowMyData dialog with an error flag. Otherwise it clears the input
 * and stores the email for the two button handlers. Update watches the input each frame so the
 * error label disappears as soon as the user edits the code. The controller must be assigned
 * through SetGDPRDialogController before any request or click reaches it.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI confirmationTitle;
    [SerializeField] private TextMeshProUGUI confirmationBody;
    [SerializeField] private TextMeshProUGUI codeTitle;
    [SerializeField] private InputField codeInputField;
    [SerializeField] private Button requestNewCodeButton;
    [SerializeField] private Button submitButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Text errorMessage;

    private GDPRDialogController dialogController;
    private string email;
    string currentText = string.Empty;

    void Awake()
    {
        Retranslate();
        requestNewCodeButton.onClick.AddListener(OnRequestNewCode);
        submitButton.onClick.AddListener(OnSubmit);
        closeButton.onClick.AddListener(OnClose);
    }

    /// <summary>
    /// Polls the field instead of listening for change events. currentText keeps the last value
    /// seen, so the error label is hidden once per edit, for example on the first character typed
    /// after a failed empty submit.
    /// </summary>
    void Update()
    {
        if (currentText != codeInputField.text)
        {
            currentText = codeInputField.text;
            if (errorMessage.gameObject.activeSelf)
            {
                errorMessage.gameObject.SetActive(false);
            }
        }
    }

    public void Retranslate() {
        // Only the three TextMesh Pro labels take the custom font; the legacy Text labels on the
        // buttons and the error label keep their own.
        if (Translator.Instance.NeedsCustomFont){
            var customFont = Translator.Instance.GetCustomFontAsset();
            confirmationTitle.font = customFont;
            confirmationBody.font = customFont;
            codeTitle.font = customFont;
        }

        confirmationTitle.text = Translator.Instance.GetPhrase("Confirmation_Title");
        confirmationBody.text = Translator.Instance.GetPhrase("Confirmation_Body");
        codeTitle.text = Translator.Instance.GetPhrase("Confirmation_Code");
        requestNewCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_RequestNewCode");
        submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_Submit");
        errorMessage.text = Translator.Instance.GetPhrase("Confirmation_CodeMessage");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, System.Object> options = null)
    {
        // A missing key, a null value or an empty string all count as no email; a value of any
        // type other than string makes the cast throw.
        if (options == null || !options.ContainsKey(DialogOptions.CONFIRMATION_EMAIL) || string.IsNullOrEmpty((string)options[DialogOptions.CONFIRMATION_EMAIL]))
        {
            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, new Dictionary<DialogOptions, System.Object>{
                {DialogOptions.SHOW_ENTER_EMAIL_ERROR, true}
            });
            return false;
        }
        // Cleared before showing so that a code typed for an earlier email is not submitted again.
        codeInputField.text = string.Empty;
        email = (string)options[DialogOptions.CONFIRMATION_EMAIL];
        errorMessage.gameObject.SetActive(false);
        gameObject.SetActive(true);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType()
    {
        return GDPRDialogController.DialogType.Confirmation;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    private void OnRequestNewCode() {
        dialogController.HideDialogWithNewCodeRequest(email);
    }

    private void OnSubmit() {
        string code = codeInputField.text;
        // An empty code never reaches the controller; the dialog stays open with the error shown.
        if (string.IsNullOrEmpty(code))
        {
            errorMessage.gameObject.SetActive(true);
            return;
        }
        dialogController.HideDialogWithConfirmationResult(email, code);
	}

    private void OnClose() {
		dialogController.HideDialog(true);
	}
}
