/*
 * Holds the Italian wording shown by the data-policy screens, as a dictionary from fixed keys to
 * phrases. It is set up in the constructor and labelled SupportedLanguage.IT through the Language
 * property. The key set mirrors the ES, FR, JP and KR classes, so the same lookup works whichever
 * translator is in use. Phrases keep their rich-text tags, link ids and {0}/{1} markers. Only the
 * Italian text between them is meant to change.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Inherits phraseMap and the Language/NeedsCustomFont members from Translator. This class only
    /// supplies values for them.
    /// </summary>
    public class IT : Translator
    {
        /// <summary>
        /// Marks the table as Italian. The enum value and the phrase language must be kept in step
        /// by hand.
        /// </summary>
        public override SupportedLanguage Language
        {
            // Returns the same constant on every call, regardless of what phraseMap holds.
            get { return SupportedLanguage.IT; }
        }

        /// <summary>
        /// Assigns a fresh dictionary to phraseMap, so each IT instance owns its own table.
        /// NeedsCustomFont is not overridden, so the base class's value applies here.
        /// </summary>
        public IT()
        {
            // Each entry is added through the collection initializer's Add call, so a duplicated
            // key throws ArgumentException while the object is built. In Consent_Body, "\n" starts
            // the second paragraph. In DeletedData_Body, "\n\n" leaves an empty line between the
            // two sentences. The escaped quotes inside link tags must stay as \" or the string
            // literal would end early. Notice_BodyForExistingPlayers needs two values for {0} and
            // {1}, and Notice_BodyForNewPlayers one. Error_Body and Connection_Error_Body carry
            // identical text here.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "Notice"},
                {
                    "Notice_BodyForNewPlayers",
                    "<color=#91959D>Premendo ACCETTA acconsenti ai <color=#1078FC><b><link=\"tosLink\">Termini di Servizio </link></b></color>di {0} e prendi atto dell'applicazione <color=#1078FC><b><link=\"privacyPolicyLink\">dell'Informativa sulla Privacy </link></b></color>di {0}.</color>"
                },
                {
                    "Notice_BodyForExistingPlayers",
                    "<color=#91959D>Ora {0} fa parte dei giochi della famiglia {1}. Premendo ACCETTA acconsenti ai <color=#1078FC><b><link=\"tosLink\">Termini di Servizio </link></b></color> di {1} e prendi atto dell'applicazione <color=#1078FC><b><link=\"privacyPolicyLink\">dell'Informativa sulla Privacy </link></b></color>di {1}.</color>"
                },
                {"Notice_Accept", "ACCETTA"},
                {"Consent_Title", "Consenso"},
                {
                    "Consent_Body",
                    "<color=#91959D> Per noi, la protezione delle tue informazioni e il rispetto della tua privacy sono importantissimi. Ti chiediamo di acconsentire alla visualizzazione di messaggi pubblicitari personalizzati in questo gioco. Mostrando pubblicità possiamo continuare a mantenere gratuita l'esperienza di gioco. Inoltre, gli spot personalizzati saranno più rilevanti per i tuoi interessi.\nFai clic su \"Accetta\" per confermare di avere più di 16 anni e di voler ricevere spot personalizzati da {0} e dai nostri partner pubblicitari. Facendo clic su \"Rifiuta\" continuerai a visualizzare spot, ma questi non saranno personalizzati, tranne nei casi di spot forniti da partner che abbiano già ottenuto il tuo consenso su altre app o siti. Per maggiori informazioni, fai clic <color=#1078FC><b><link=\"legalAds\">qui</link></b></color>.</color>"
                },
                {"Consent_Accept", "Accetta"},
                {"Consent_Deny", "Rifiuta"},
                {"Consent_Ok", "Ok"},
                {"Consent_On", "Sì"},
                {"Consent_Off", "Annulla"},
                {"ShowMyData_Title", "Visualizza dati personali"},
                {
                    "ShowMyData_Body",
                    "<color=#91959D>Inserisci l'indirizzo e-mail qui sotto per visualizzare i tuoi dati. Ti invieremo un codice per verificare se l'indirizzo e-mail è corretto.</color>"
                },
                {"ShowMyData_EmailTitle", "E-mail"},
                {"ShowMyData_EnterCode", "Inserisci codice"},
                {"ShowMyData_Submit", "Invia"},
                {"PrivacySettings_TermsOfService", "TERMINI DI SERVIZIO"},
                {"PrivacySettings_PrivacySettings", "INFORMATIVA SULLA PRIVACY"},
                {"PrivacySettings_ChangeConsentStatus", "Cambia tipo di consenso"},
                {"PrivacySettings_DeleteMyData", "Elimina dati personali"},
                {"PrivacySettings_ShowMyData", "Visualizza dati personali"},
                {"DeleteMyData_Title", "Elimina dati personali"},
                {
                    "DeleteMyData_Body",
                    "<color=#91959D>Eliminando i dati personali perderai tutti i progressi e non potrai continuare la partita attuale.</color>"
                },
                {"DeleteMyData_ConfirmationBody", "Vuoi davvero eliminare i tuoi dati?"},
                {"DeleteMyData_Yes", "Sì"},
                {"DeleteMyData_Cancel", "Annulla"},
                {"DeleteMyDataConfirmation_Title", "L'eliminazione dei dati è irreversibile."},
                {
                    "DeleteMyDataConfirmation_Body",
                    "<color=#91959D>Perderai tutti i progressi e il gioco sarà riavviato.</color>"
                },
                {
                    "DeleteMyDataConfirmation_ConfirmationBody",
                    "<b> Confermi?</b>"
                },
                {"DeleteMyDataConfirmation_Yes", "Sì"},
                {"DeleteMyDataConfirmation_Cancel", "Annulla"},
                {"DeletedData_Title", "Ci dispiace che te ne vada!"},
                {
                    "DeletedData_Body",
                    "<color=#91959D> La richiesta di eliminazione dei dati è in lista di attesa.\n\nSe vuoi giocare di nuovo, riavvia l'applicazione.</color>"
                },
                {"DeletedData_Ok", "OK"},
                {"Success_Title", "Successo"},
                {
                    "Success_Body",
                    "<color=#91959D>Indirizzo e-mail verificato. Tra breve sarà inviata una copia dei dati personali all'indirizzo e-mail indicato.</color>"
                },
                {"Success_Ok", "OK"},
                {"Confirmation_Title", "Conferma"},
                {
                    "Confirmation_Body",
                    "<color=#91959D>Inserisci il codice di verifica ricevuto nel campo sottostante per ricevere i tuoi dati. Potrebbe essere necessario un po' di tempo - per favore assicurati di controllare la cartella spam se non li ricevi.Se non hai ancora ricevuto un codice, premi Richiedi Nuovo Codice e uno nuovo verrà inviato all'e-mail fornita.</color>"
                },
                {"Confirmation_Code", "Codice"},
                {"Confirmation_RequestNewCode", "Richiedi nuovo codice"},
                {"Confirmation_Submit", "Invia"},
                {
                    "Error_Body",
                    "Quest'azione richiede una connessione Internet attiva. Verifica la connessione e riprova."
                },
                {"Error_Title", "Errore di connessione"},
                {"Error_Ok", "OK"},
                {
                    "Connection_Error_Body",
                    "Quest'azione richiede una connessione Internet attiva. Verifica la connessione e riprova."
                },
                {"Connection_Error_Title", "Errore di connessione"},
                {"Connection_Error_Ok", "OK"},
                {"ShowMyData_EmailMessage", "Inserisci un indirizzo e-mail valido"},
                {"Confirmation_CodeMessage", "Inserisci un codice valido"}
            };
        }
    }
}
