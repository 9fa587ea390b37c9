/*
 * Holds the German strings for the data-policy screens, stored in the inherited phraseMap when a
 * DE is constructed. Unlike the two Chinese translators it overrides only Language, so its font
 * requirement comes from the Translator base class. Its map has the same 50 keys as the others
 * even though two entries, the e-mail and code validation messages, sit at the end of the
 * initializer instead of inside their sections; dictionary lookup does not depend on insertion
 * order, so that placement has no effect.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Subclasses Translator and relies on the base for everything except the language value and
    /// the contents of phraseMap. Nothing in DE itself checks that every Phrase key is present;
    /// that completeness is kept by hand in the initializer below.
    /// </summary>
    public class DE : Translator
    {
        /// <summary>
        /// Reports SupportedLanguage.DE and must agree with the DE case in CreateTranslator. With
        /// NeedsCustomFont left alone, giving German a special font would mean adding an override
        /// here like the ones in CH and CH_TW.
        /// </summary>
        public override SupportedLanguage Language { get { return SupportedLanguage.DE; } }
        
        /// <summary>
        /// Called by CreateTranslator for SupportedLanguage.DE; each call allocates a new map, so
        /// different DE instances do not see each other's changes to it.
        /// </summary>
        public DE()
        {
            // Entries go through Dictionary.Add, so listing a key twice would throw an
            // ArgumentException during construction rather than keep the later text. A literal
            // double quote inside a value must be written as \", which is why the link IDs and the
            // quoted button names in Consent_Body are escaped, while the German quotes in
            // Confirmation_Body need no escape. Each \n is a real newline character, and
            // DeletedData_Body puts two in a row. The {0} and {1} placeholders must stay intact,
            // as in {0}s where the possessive s follows directly.
            phraseMap = new Dictionary<string, string>
            {
                // Notice
                {Phrase.Notice_Title, "Aviso"},
                {Phrase.Notice_BodyForNewPlayers, "<color=#91959D>Indem Sie AKZEPTIEREN antippen, stimmen Sie {0}s allgemeinen <color=#1078FC><b><link=\"tosLink\">Nutzungsbedingungen</link></b></color> zu und erkennen an, dass {0}s <color=#1078FC><b><link=\"privacyPolicyLink\">Datenschutzrichtlinie </link></b></color>gilt.</color>"},
                {Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} ist nunmehr Teil der {1}-Spielefamilie. Indem Sie AKZEPTIEREN antippen, stimmen Sie {1}s <color=#1078FC><b><link=\"tosLink\"> Nutzungsbedingungen </link></b></color>zu und erkennen an, dass {1}s <color=#1078FC><b><link=\"privacyPolicyLink\">Datenschutzrichtlinie </link></b></color>gilt.</color>"},
                {Phrase.Notice_Accept, "Annehmen"},
                
                // Consent
                {Phrase.Consent_Title, "Einwilligungshinweis"},
                {Phrase.Consent_Body, "<color=#91959D> Der Schutz deiner Informationen und Respekt vor deiner Privatssphäre ist uns sehr wichtig. Wir möchten deine Erlaubnis, dir personalisierete Werbungen in diesem Spiel zu zeigen. Wir zeigen Werbungen, damit wir dir ein kostenloses Spielerlebnis bieten können und personalisierte Werbungen werden interessanter für dich sein.\n Bitte klicke \"Zustimmen\", um zu bestätigen, dass du 16+ Jahre alt bist und personalisierte Werbungen von {0} und unseren Werbepartnern erhalten möchtest. Klicke \"Ablehnen\" und du sieht weiterhin Werbungen, aber sie werden nicht personalisiert sein, außer sie sind von einem unserer Werbepartner, dem du in anderen Apps oder Websites Erlaubnis gegeben hast. Klicke <color=#1078FC><b><link=\"legalAds\"> hier</link></b></color>, um mehr zu erfahren.</color>"},
                {Phrase.Consent_Accept, "Zustimmen"},
                {Phrase.Consent_Deny, "Ablehnen"},
                {Phrase.Consent_Ok, "Ok"},
                {Phrase.Consent_On, "Ja"},
                {Phrase.Consent_Off, "Abbrechen"},
                
                // Show My Data
                {Phrase.ShowMyData_Title, "Meine Daten zeigen"},
                {Phrase.ShowMyData_Body, "<color=#91959D>Bitte gib deine e-Mailadresse ein, um deine Daten einzusehen. Wir schicken dir dann einen Code, mit dem du deine e-Mail verifizieren kannst.</color>"},
                {Phrase.ShowMyData_EmailTitle, "e-Mail"},
                {Phrase.ShowMyData_EnterCode, "Code eingeben"},
                {Phrase.ShowMyData_Submit, "Absenden"},
                
                // PrivacySettings
                {Phrase.PrivacySettings_TermsOfService, "Geschäftsbedingungen"},
                {Phrase.PrivacySettings_PrivacySettings, "Datenschutzrichtlinien"},
                {Phrase.PrivacySettings_ChangeConsentStatus, "Einwillungsstatus ändern"},
                {Phrase.PrivacySettings_DeleteMyData, "Meine Daten löschen"},
                {Phrase.PrivacySettings_ShowMyData, "Meine Daten zeigen"},
                
                // DeleteMyData
                {Phrase.DeleteMyData_Title, "Meine Daten löschen"},
                {Phrase.DeleteMyData_Body, "<color=#91959D>Wenn du deine Daten löscht, verlierst du deinen Fortschritt und kannst dein aktuelles Spiel nicht fortsetzen.</color>"},
                {Phrase.DeleteMyData_ConfirmationBody, "Bist du sicher, dass du deine Daten löschen willst?"},
                {Phrase.DeleteMyData_Yes, "Ja"},
                {Phrase.DeleteMyData_Cancel, "Abbrechen"},
                
                // DeleteMyDataConfirmation
                {Phrase.DeleteMyDataConfirmation_Title, "Das Löschen deiner Daten kann nicht rückgängig gemacht werden."},
                {Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>Du verlierst deinen Fortschritt und das Spiel fängt neu an.</color>"},
                {Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>Bist du sicher?</b>"},
                {Phrase.DeleteMyDataConfirmation_Yes, "Ja"},
                {Phrase.DeleteMyDataConfirmation_Cancel, "Abbrechen"},

                {Phrase.DeletedData_Title, "Es ist schade, dass du gehst!"},
                {Phrase.DeletedData_Body, "<color=#91959D>Dein Antrag auf die Löschung deiner Daten ist in der Warteschlange.\n\nWenn du wieder spielen willst, starte die App neu.</color>"},
                {Phrase.DeletedData_Ok, "OK"},

                {Phrase.Success_Title, "Erfolg"},
                {Phrase.Success_Body, "<color=#91959D>e-Mail erfolgreich verifiziert. Eine Kopie deiner Daten wird bald an deine e-Mailadresse geschickt.</color>"},
                {Phrase.Success_Ok, "OK"},

                {Phrase.Confirmation_Title, "Bestätigung"},
                {Phrase.Confirmation_Body, "<color=#91959D>Um Ihre Daten zu erhalten, geben Sie bitte den Verifizierungscode, den Sie bekommen haben, in das untenstehende Feld ein. Dies kann eine Weile dauern. Falls Sie den Code nicht finden, sehen Sie bitte in Ihrem Spam-Ordner nach. Sollten Sie noch keinen Code erhalten haben, tippen Sie auf „Neuen Code anfordern”. Anschließend wird ein neuer Code an die angegebene E-Mail-Adresse geschickt.</color>"},
                {Phrase.Confirmation_Code, "Code"},
                {Phrase.Confirmation_RequestNewCode, "Neuen Code anfordern"},
                {Phrase.Confirmation_Submit, "Absenden"},
                
                {Phrase.Error_Body, "Für diese Aktion wird eine Internetverbindung benötigt. Bitte prüfe deine Verbindung und versuche es erneut."},
                {Phrase.Error_Title, "Verbindungsfehler"},
                {Phrase.Error_Ok, "OK"},

                {Phrase.Connection_Error_Body, "Für diese Aktion wird eine Internetverbindung benötigt. Bitte prüfe deine Verbindung und versuche es erneut."},
                {Phrase.Connection_Error_Title, "Verbindungsfehler"},
                {Phrase.Connection_Error_Ok, "OK"},
                
                {Phrase.ShowMyData_EmailMessage, "Bitte gib eine gültige e-Mailadresse ein"},
                {Phrase.Confirmation_CodeMessage, "Bitte gib einen gültigen Code ein"}
            };
        }
    }
}
