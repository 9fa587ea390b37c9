/*
 * Declares the string keys shared by every translator's phraseMap, one public constant per piece
 * of text on the data-policy screens. Each constant's value equals its own name, so a key seen at
 * runtime can be traced straight back to its constant. Every translator uses these constants as
 * its dictionary keys, which keeps each language's map aligned key for key.
 */
namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Holds only const fields; each value is compiled into the code that uses it, so changing a
    /// value reaches callers only once they are rebuilt.
    /// </summary>
    public class Phrase
    {
        /// <summary>
        /// Grouped by screen with a prefix naming the dialog; every value must be unique, because
        /// two constants with equal text would collide as keys and make a translator's Add-based
        /// initializer throw.
        /// </summary>
        public const string Notice_Title = "Notice_Title";
        public const string Notice_BodyForNewPlayers = "Notice_BodyForNewPlayers";
        public const string Notice_BodyForExistingPlayers = "Notice_BodyForExistingPlayers";
        public const string Notice_Accept = "Notice_Accept";

        public const string Consent_Title = "Consent_Title";
        public const string Consent_Body = "Consent_Body";
        public const string Consent_Accept = "Consent_Accept";
        public const string Consent_Deny = "Consent_Deny";
        public const string Consent_Ok = "Consent_Ok";
        public const string Consent_On = "Consent_On";
        public const string Consent_Off = "Consent_Off";

        public const string ShowMyData_Title = "ShowMyData_Title";
        public const string ShowMyData_Body = "ShowMyData_Body";
        public const string ShowMyData_EmailTitle = "ShowMyData_EmailTitle";
        public const string ShowMyData_EnterCode = "ShowMyData_EnterCode";
        public const string ShowMyData_Submit = "ShowMyData_Submit";
        public const string ShowMyData_EmailMessage = "ShowMyData_EmailMessage";

        /// <summary>
        /// Every translator maps PrivacySettings_PrivacySettings to the privacy-policy label; EN
        /// gives "PRIVACY POLICY".
        /// </summary>
        public const string PrivacySettings_TermsOfService = "PrivacySettings_TermsOfService";
        public const string PrivacySettings_PrivacySettings = "PrivacySettings_PrivacySettings";
        public const string PrivacySettings_DeleteMyData = "PrivacySettings_DeleteMyData";
        public const string PrivacySettings_ShowMyData = "PrivacySettings_ShowMyData";
        public const string PrivacySettings_ChangeConsentStatus = "PrivacySettings_ChangeConsentStatus";

        public const string DeleteMyData_Title = "DeleteMyData_Title";
        public const string DeleteMyData_Body = "DeleteMyData_Body";
        public const string DeleteMyData_ConfirmationBody = "DeleteMyData_ConfirmationBody";
        public const string DeleteMyData_Yes = "DeleteMyData_Yes";
        public const string DeleteMyData_Cancel = "DeleteMyData_Cancel";

        public const string DeleteMyDataConfirmation_Title = "DeleteMyDataConfirmation_Title";
        public const string DeleteMyDataConfirmation_Body = "DeleteMyDataConfirmation_Body";
        public const string DeleteMyDataConfirmation_ConfirmationBody = "DeleteMyDataConfirmation_ConfirmationBody";
        public const string DeleteMyDataConfirmation_Yes = "DeleteMyDataConfirmation_Yes";
        public const string DeleteMyDataConfirmation_Cancel = "DeleteMyDataConfirmation_Cancel";

        public const string DeletedData_Title = "DeletedData_Title";
        public const string DeletedData_Body = "DeletedData_Body";
        public const string DeletedData_Ok = "DeletedData_Ok";

        public const string Success_Title = "Success_Title";
        public const string Success_Body = "Success_Body";
        public const string Success_Ok = "Success_Ok";

        /// <summary>
        /// Confirmation_* keys cover the code-entry step after an e-mail was given, and
        /// Confirmation_CodeMessage sits alongside ShowMyData_EmailMessage as validation text for
        /// bad input.
        /// </summary>
        public const string Confirmation_Title = "Confirmation_Title";
        public const string Confirmation_Body = "Confirmation_Body";
        public const string Confirmation_Code = "Confirmation_Code";
        public const string Confirmation_RequestNewCode = "Confirmation_RequestNewCode";
        public const string Confirmation_Submit = "Confirmation_Submit";
        public const string Confirmation_CodeMessage = "Confirmation_CodeMessage";

        public const string Error_Title = "Error_Title";
        public const string Error_Body = "Error_Body";
        public const string Error_Ok = "Error_Ok";

        /// <summary>
        /// Connection_Error_* keys are distinct strings from Error_*, so each translator may word
        /// the two failure dialogs differently; a new key here also needs an entry in each
        /// translator.
        /// </summary>
        public const string Connection_Error_Title = "Connection_Error_Title";
        public const string Connection_Error_Body = "Connection_Error_Body";
        public const string Connection_Error_Ok = "Connection_Error_Ok";

    }
}
