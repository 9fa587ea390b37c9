/*
 * Lets the player type a promo code and redeem it through the CRM service found by the service
 * locator. Show resets the popup to its input state. Pressing OK locks the input, swaps the OK
 * button for the Close button, and either rejects the code locally or sends it for redemption; the
 * success or failure callback then fills the status label. Close only plays the hide transition.
 */
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using I2.Loc;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_CRMCodeRedeemPopup : MonoBehaviour
    {
        public UIInput CodeInputField;
        public UILabel StatusLabel;

        public UIButton OKButton;
        public UIButton CloseButton;

        public Component_NGUI_UITransition m_transitioner;

        public Modal_CRMCodeRedeemPopup()
        {

        }

        /// <summary>
        /// Must run before each use: it clears the previous code and status and re-enables input,
        /// because OnClick_OKButton leaves the popup in its locked result state.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);

            CodeInputField.value = string.Empty;
            StatusLabel.gameObject.SetActive(false);

            OKButton.enabled = true;
            OKButton.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(false);
            CodeInputField.enabled = true;

            m_transitioner.Show();
        }

        public void OnClick_OKButton()
        {
            // Input is locked before validation so the same popup can't be resubmitted; only Show
            // restores the OK button and the input field.
            OKButton.enabled = false;
            OKButton.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(true);
            CodeInputField.enabled = false;
            string code = CodeInputField.value;

            // Check if there's any characters out of the alphabet and digits.
            if (string.IsNullOrEmpty(code) || code.Length != 8 || !Regex.IsMatch(code, "^[a-zA-Z0-9]+$"))
            {
                // A code is rejected without any service call unless it is exactly 8 ASCII letters
                // or digits, e.g. "AB12cd34" passes while "AB12-d34" or a 7-character code fails,
                // and shows the same text as a failed redeem.
                StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
                StatusLabel.gameObject.SetActive(true);
            }
            else
            {
                // The status label stays hidden until one of these two callbacks runs.
                ICRMService crmService = ServiceLocator.Instance.GetService<ICRMService>();
                crmService.RedeemPromoCode(code,
                    () => // on success
                    {
                        StatusLabel.text = ScriptLocalization.Script.SuccessExclamation;
                        StatusLabel.gameObject.SetActive(true);
                    },
                    () => // on failure
                    {
                        StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
                        StatusLabel.gameObject.SetActive(true);
                    }
                );

            }
        }

        public void OnClick_CloseButton()
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> OnClick_CloseButton");

            m_transitioner.Hide();
        }
    }
}
