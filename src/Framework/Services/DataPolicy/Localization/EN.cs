/*
 * Defines the English strings for the data-policy screens: the constructor fills the inherited
 * phraseMap with one value per Phrase constant, and Language reports SupportedLanguage.EN. The
 * dialogs it covers run from the first notice and the ad-consent prompt, through showing or
 * deleting a player's data with e-mail and code verification, to success, error and
 * connection-error messages. NeedsCustomFont is not overridden, so the base Translator decides it.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// A Translator subclass with no fields of its own; all of its text lives in the inherited
    /// phraseMap.
    /// </summary>
    public class EN : Translator
    {
        /// <summary>
        /// Must match the EN case in CreateTranslator so an instance built for English reports
        /// English; the value is a constant, so it reads the same at any point in the object's
        /// life.
        /// </summary>
        public override SupportedLanguage Language { get { return SupportedLanguage.EN; } }
        
        /// <summary>
        /// Runs once per instance and only builds the map, so every new EN carries a freshly
        /// allocated dictionary. Quote characters inside a C# literal are escaped as \", as in the
        /// link tags, while \n inside a value is a real newline character, and Consent_Body uses
        /// two in a row.
        /// </summary>
        public EN()
        {
            // Keys come from Phrase and each of the 50 appears once; because the initializer calls
            // Add, a duplicate key would throw when EN is constructed. Body texts are wrapped in
            // an outer color tag, links in an inner color tag plus bold and link tags, and the
            // link IDs tosLink, privacyPolicyLink and legalAds are the same strings the other
            // translators use. Notice_BodyForNewPlayers needs one format value for {0},
            // Notice_BodyForExistingPlayers needs {0} for the game and {1} for the family it
            // joined, and Consent_Body reuses {0}.
            phraseMap = new Dictionary<string, string>
            {
                // Notice
                {Phrase.Notice_Title, "Notice"},
                {Phrase.Notice_BodyForNewPlayers, "<color=#91959D>By tapping ACCEPT you agree to {0}'s <color=#1078FC><b><link=\"tosLink\">Terms of Service</link></b></color> and acknowledge {0}'s <color=#1078FC><b><link=\"privacyPolicyLink\">Privacy Policy</link></b></color> applies.</color>"},
                {Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} is now part of the {1} family of games. By tapping ACCEPT you agree to {1}'s <color=#1078FC><b><link=\"tosLink\">Terms of Service</link></b></color> and acknowledge {1}'s <color=#1078FC><b><link=\"privacyPolicyLink\">Privacy Policy</link></b></color> applies.</color>"},
                {Phrase.Notice_Accept, "ACCEPT"},
                
                // Consent
                {Phrase.Consent_Title, "Consent Notice"},
                {Phrase.Consent_Body, "<color=#91959D>Protecting your information and respecting your privacy is incredibly important to us. We would like your consent to show you personalized advertising in this game. We display advertising to help us deliver a free-to-play game experience, and personalized ads will be more relevant to your interests.\n\nPlease click “Agree” to confirm you are 16+ years old and would like to receive personalized advertising from {0} and our ad partners. If you click \"Decline\" you will continue to see advertisements, but they will not be personalized, except when delivered by our ad partners who have obtained your consent on other apps or sites. For more information, please click <color=#1078FC><b><link=\"legalAds\">here</link></b></color>."},
                {Phrase.Consent_Accept, "Agree"},
                {Phrase.Consent_Deny, "Decline"},
                {Phrase.Consent_Ok, "Ok"},
                {Phrase.Consent_On, "ON"},
                {Phrase.Consent_Off, "OFF"},
                
                // Show My Data
                {Phrase.ShowMyData_Title, "Show My Data"},
                {Phrase.ShowMyData_Body, "<color=#91959D>Please enter your email address below to view your data.We will send you a code to verify your email is correct. </color>"},
                {Phrase.ShowMyData_EmailTitle, "Email"},
                {Phrase.ShowMyData_EnterCode, "ENTER CODE"},
                {Phrase.ShowMyData_Submit, "SUBMIT"},
                {Phrase.ShowMyData_EmailMessage, "Please enter a valid e-mail"},
                
                // PrivacySettings
                {Phrase.PrivacySettings_TermsOfService, "TERMS OF SERVICE"},
                {Phrase.PrivacySettings_PrivacySettings, "PRIVACY POLICY"},
                {Phrase.PrivacySettings_ChangeConsentStatus, "CHANGE CONSENT STATUS"},
                {Phrase.PrivacySettings_DeleteMyData, "DELETE MY DATA"},
                {Phrase.PrivacySettings_ShowMyData, "SHOW MY DATA"},
                
                // DeleteMyData
                {Phrase.DeleteMyData_Title, "Delete My Data"},
                {Phrase.DeleteMyData_Body, "<color=#91959D>If you delete your data you will lose all progress and be unable to continue your current game.</color>"},
                {Phrase.DeleteMyData_ConfirmationBody, "Are you sure you want to delete your data?"},
                {Phrase.DeleteMyData_Yes, "YES"},
                {Phrase.DeleteMyData_Cancel, "CANCEL"},
                
                // DeleteMyDataConfirmation
                {Phrase.DeleteMyDataConfirmation_Title, "Deleting your data is irreversible."},
                {Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>You will lose all of your progress.</color>"},
                {Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>Are you sure?</b>"},
                {Phrase.DeleteMyDataConfirmation_Yes, "YES"},
                {Phrase.DeleteMyDataConfirmation_Cancel, "CANCEL"},

                {Phrase.DeletedData_Title, "We are sorry to see you go"},
                {Phrase.DeletedData_Body, "<color=#91959D>Your data deletion request has been put in the queue.\n If you want to play again, please re-launch the application.</color>"},
                {Phrase.DeletedData_Ok, "OK"},

                {Phrase.Success_Title, "Success"},
                {Phrase.Success_Body, "<color=#91959D>Email successfully verified. A copy of your data will be sent to your email address soon.</color>"},
                {Phrase.Success_Ok, "OK"},

                {Phrase.Confirmation_Title, "Confirmation"},
                {Phrase.Confirmation_Body, "<color=#91959D>Please enter the verification code you have received into the field below to receive your data. This may take a while - please make sure to check your spam folder if you do not receive it. If you have not yet received a code, tap Request New Code and a new one will be sent to the email provided.</color>"},
                {Phrase.Confirmation_Code, "Code"},
                {Phrase.Confirmation_RequestNewCode, "REQUEST NEW CODE"},
                {Phrase.Confirmation_Submit, "SUBMIT"},
                {Phrase.Confirmation_CodeMessage, "Please enter a valid code"},
                
                {Phrase.Error_Title, "Something went wrong"},
                {Phrase.Error_Body, "We couldn't handle your request. Please check your connection and try again."},
                {Phrase.Error_Ok, "OK"},


                {Phrase.Connection_Error_Title, "Connection Error"},
                {Phrase.Connection_Error_Body, "The action you are trying to perform requires an active internet connection. Please check your connection and try again."},
                {Phrase.Connection_Error_Ok, "OK"},

            };
        }
    }
}
