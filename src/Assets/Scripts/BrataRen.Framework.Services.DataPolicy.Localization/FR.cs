/*
 * Gives the French phrases for the data-policy dialogs: notice, consent, show-my-data,
 * delete-my-data, confirmation, success and error screens. The constructor replaces the inherited
 * phraseMap with a new dictionary, and Language returns SupportedLanguage.FR so the table can be
 * told apart from the other translators. Lookup by key happens outside this class, so these keys
 * must match the ones used in ES, IT, JP and KR exactly, including case and underscores. Rich-text
 * markup and {0}/{1} markers sit inside the values and have to survive any retranslation
 * unchanged.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// A Translator subclass that holds data only. It has no methods of its own beyond the Language
    /// override and the constructor.
    /// </summary>
    public class FR : Translator
    {
        /// <summary>
        /// Identifies the table as French. Keep it consistent with the strings below, since the
        /// class never checks that SupportedLanguage.FR and the phrase language match.
        /// </summary>
        public override SupportedLanguage Language
        {
            // A fixed value, independent of object state, so calling it before or after
            // construction yields the same result.
            get { return SupportedLanguage.FR; }
        }

        /// <summary>
        /// Fills phraseMap once, when the object is created. Nothing here reassigns or extends it
        /// later. FR does not override NeedsCustomFont, so it inherits the base class's answer,
        /// whereas JP and KR force it to true.
        /// </summary>
        public FR()
        {
            // Built with a collection initializer, so each entry goes through Add, and a
            // duplicated key would throw ArgumentException during construction. The guillemets « »
            // and curly apostrophes are plain characters in a C# string and need no escaping. Only
            // the quotes around link ids are escaped with \". Consent_Body uses one {0} and one
            // legalAds link. Notice_BodyForExistingPlayers takes two markers, {0} and {1}, and New
            // players only {0}. Consent_Ok ("Ok") and DeletedData_Ok ("OK") are separate keys, so
            // editing one leaves the other unchanged.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "Avviso"},
                {
                    "Notice_BodyForNewPlayers",
                    "<color=#91959D>En appuyant sur ACCEPTER, vous acceptez <color=#1078FC><b><link=\"tosLink\">les conditions de service </link></b></color> de {0} et reconnaissez que <color=#1078FC><b><link=\"privacyPolicyLink\">la politique de confidentialité </link></b></color> de {0} s'applique.</color>"
                },
                {
                    "Notice_BodyForExistingPlayers",
                    "<color=#91959D>{0} fait maintenant partie de la famille de jeux de {1}. En appuyant sur ACCEPTER, vous acceptez <color=#1078FC><b><link=\"tosLink\"> les conditions de service </link></b></color>  de {1} et reconnaissez que <color=#1078FC><b><link=\"privacyPolicyLink\">la politique de confidentialité </link></b></color> de {1} s'applique.</color>"
                },
                {"Notice_Accept", "Accepter"},
                {"Consent_Title", "Avis de consentement"},
                {
                    "Consent_Body",
                    "<color=#91959D> Nous attachons une grande importance à la protection de vos données et au respect de votre confidentialité. Nous souhaitons obtenir votre consentement à ce que nous vous présentions des annonces personnalisées lorsque vous jouez à notre jeu. La diffusion de publicités nous permet de vous fournir une expérience de jeu gratuite ; de plus, les annonces personnalisées correspondent à vos centres d’intérêt.\nVeuillez cliquer sur « Accepter » pour confirmer que vous avez plus de 16 ans et que vous souhaitez recevoir des annonces personnalisées de la part de {0} et de nos partenaires publicitaires. Si vous cliquez sur « Refuser », vous continuerez de voir des annonces, mais elles ne seront pas personnalisées, sauf lorsqu’elles seront diffusées par nos partenaires publicitaires ayant obtenu votre consentement sur d’autres applications ou sites. Pour plus d’informations, veuillez cliquer <color=#1078FC><b><link=\"legalAds\"> ici </link></b></color>.</color>"
                },
                {"Consent_Accept", "Accepter"},
                {"Consent_Deny", "Refuser"},
                {"Consent_Ok", "Ok"},
                {"Consent_On", "Oui"},
                {"Consent_Off", "Annuler"},
                {"ShowMyData_Title", "Voir mes données"},
                {
                    "ShowMyData_Body",
                    "<color=#91959D>Veuillez saisir votre adresse e-mail ci-dessous pour voir vos données. Nous vous enverrons un code pour vérifier que vous êtes bien le propriétaire de cette adresse e-mail.</color>"
                },
                {"ShowMyData_EmailTitle", "E-mail"},
                {"ShowMyData_EnterCode", "Entrer le code"},
                {"ShowMyData_Submit", "Envoyer"},
                {"PrivacySettings_TermsOfService", "Conditions générales"},
                {"PrivacySettings_PrivacySettings", "Politique de confidentialité"},
                {"PrivacySettings_ChangeConsentStatus", "Changer de statut de consentement"},
                {"PrivacySettings_DeleteMyData", "Supprimer mes données"},
                {"PrivacySettings_ShowMyData", "Voir mes données"},
                {"DeleteMyData_Title", "Supprimer mes données"},
                {
                    "DeleteMyData_Body",
                    "<color=#91959D>Si vous supprimez vos données, vous perdez toute votre progression et ne pourrez pas poursuivre la partie en cours.</color>"
                },
                {"DeleteMyData_ConfirmationBody", "Voulez-vous vraiment supprimer vos données?"},
                {"DeleteMyData_Yes", "Oui"},
                {"DeleteMyData_Cancel", "Annuler"},
                {"DeleteMyDataConfirmation_Title", "La suppression de vos données est irréversible."},
                {
                    "DeleteMyDataConfirmation_Body",
                    "<color=#91959D>Toute votre progression sera perdue et le jeu redémarrera.</color>"
                },
                {
                    "DeleteMyDataConfirmation_ConfirmationBody",
                    "<b> Voulez-vous vraiment continuer?</b>"
                },
                {"DeleteMyDataConfirmation_Yes", "Oui"},
                {"DeleteMyDataConfirmation_Cancel", "Annuler"},
                {"DeletedData_Title", "Nous sommes désolés de vous voir nous quitter !"},
                {
                    "DeletedData_Body",
                    "<color=#91959D>Votre demande de suppression de données a été placée dans la file d'attente.\n\nPour jouer, relancez l'application.</color>"
                },
                {"DeletedData_Ok", "OK"},
                {"Success_Title", "Succès"},
                {
                    "Success_Body",
                    "<color=#91959D>E-mail vérifié avec succès. Une copie de vos données sera bientôt envoyée à votre adresse e-mail.</color>"
                },
                {"Success_Ok", "OK"},
                {"Confirmation_Title", "Confirmation"},
                {
                    "Confirmation_Body",
                    "<color=#91959D>Veuillez entrer le code de vérification que vous avez reçu dans le champ ci-dessous pour recevoir vos données. Cette opération pourra prendre un certain temps. Pensez à vérifier votre dossier de spam si vous ne les recevez pas. Si vous n'avez pas encore reçu de code, touchez « Demander un nouveau code » et un nouveau code vous sera envoyé à l'adresse e-mail indiquée.</color>"
                },
                {"Confirmation_Code", "Code"},
                {"Confirmation_RequestNewCode", "Demander un nouveau code"},
                {"Confirmation_Submit", "Envoyer"},
                {
                    "Error_Body",
                    "L'action que vous tentez d'effectuer nécessite une connexion internet active. Vérifiez votre connexion et réessayez."
                },
                {"Error_Title", "Erreur de connexion"},
                {"Error_Ok", "OK"},
                {
                    "Connection_Error_Body",
                    "L'action que vous tentez d'effectuer nécessite une connexion internet active. Vérifiez votre connexion et réessayez."
                },
                {"Connection_Error_Title", "Erreur de connexion"},
                {"Connection_Error_Ok", "OK"},
                {"ShowMyData_EmailMessage", "Merci d'entrer une adresse e-mail valide"},
                {"Confirmation_CodeMessage", "Merci d'entrer un code valide"}
            };
        }
    }
}
