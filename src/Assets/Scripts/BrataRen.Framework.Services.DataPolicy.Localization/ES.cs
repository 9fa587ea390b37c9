/*
 * Supplies the Spanish text for the data-policy screens. The constructor fills the inherited
 * phraseMap with key-to-phrase pairs, and the Language property reports SupportedLanguage.ES. Each
 * key names a screen and an element on it, such as Notice_Accept or DeleteMyDataConfirmation_Yes.
 * The FR, IT, JP and KR classes use the same keys, so a key added or renamed here needs the same
 * change in each of them. Many values hold rich-text tags and {0} or {1} markers that this class
 * leaves unfilled. The words around them can be retranslated, but the tags and markers must be
 * kept.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Only sets data and adds no lookup logic of its own. How a phrase is found by key, and what
    /// happens for a missing key, is decided outside this class.
    /// </summary>
    public class ES : Translator
    {
        /// <summary>
        /// Tells which language this table holds. It must stay SupportedLanguage.ES to match the
        /// Spanish strings below, because nothing here checks that the two agree.
        /// </summary>
        public override SupportedLanguage Language
        {
            // Returns a constant, so every ES instance reports the same language whatever
            // phraseMap contains.
            get { return SupportedLanguage.ES; }
        }

        /// <summary>
        /// Builds the whole table in the constructor, so an ES object is ready to use as soon as
        /// new returns. There is no NeedsCustomFont override here, so ES keeps the base class's
        /// value, unlike JP and KR, which return true.
        /// </summary>
        public ES()
        {
            // A collection initializer calls Dictionary.Add for each pair, so a repeated key
            // throws ArgumentException while an ES object is being built instead of replacing the
            // first phrase. Keys use the default case-sensitive string comparer, so "notice_title"
            // would not match "Notice_Title". Notice_BodyForNewPlayers uses only {0}, while
            // Notice_BodyForExistingPlayers uses {0} for the game and {1} in both link sentences.
            // The link ids tosLink, privacyPolicyLink and legalAds are the same in all five
            // language classes. Error_Body and Connection_Error_Body hold identical text here.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "Attention"},
                {
                    "Notice_BodyForNewPlayers",
                    "<color=#91959D>Al pulsar ACEPTAR confirma que está de acuerdo con <color=#1078FC><b><link=\"tosLink\"> las condiciones del servicio </link></b></color>de {0} y reconoce la aplicación de <color=#1078FC><b><link=\"privacyPolicyLink\"> la política de privacidad </link></b></color> de {0}.</color>"
                },
                {
                    "Notice_BodyForExistingPlayers",
                    "<color=#91959D>{0} ahora forma parte de la familia de juegos de {1}. Al pulsar ACEPTAR confirma que está de acuerdo con <color=#1078FC><b><link=\"tosLink\"> las condiciones del servicio </link></b></color>de {1} y reconoce la aplicación de <color=#1078FC><b><link=\"privacyPolicyLink\"> la política de privacidad</link></b></color> de {1}.</color>"
                },
                {"Notice_Accept", "Aceptar"},
                {"Consent_Title", "Aviso de consentimiento"},
                {
                    "Consent_Body",
                    "<color=#91959D> La protección de tu información y el respeto de tu privacidad es de suma importancia para nosotros. Nos gustaría tener tu consentimiento para mostrarte publicidad personalizada en este juego. Usamos la publicidad como un medio que nos ayuda a ofrecer una experiencia de juego gratuita. Además, los anuncios personalizados serán acordes a tus intereses.\nHaz clic en \"Aceptar\" para confirmar que tienes más de 16 años y que te gustaría recibir publicidad personalizada de {0} y de nuestros socios publicitarios. Si haces clic en \"Rechazar\", seguirás viendo anuncios, pero no serán personalizados, salvo cuando se trate de anuncios de nuestros socios publicitarios que ya hayan recibido tu consentimiento en otras aplicaciones o páginas web. Para leer más información, haz clic <color=#1078FC><b><link=\"legalAds\"> aquí </link></b></color>.</color>"
                },
                {"Consent_Accept", "Aceptar"},
                {"Consent_Deny", "Rechazar"},
                {"Consent_Ok", "ACEPTAR"},
                {"Consent_On", "Sí"},
                {"Consent_Off", "Cancelar"},
                {"ShowMyData_Title", "Mostrar mis datos"},
                {
                    "ShowMyData_Body",
                    "<color=#91959D>Introduce tu dirección de correo electrónico a continuación para ver tus datos. Te enviaremos un código para verificar que tu correo electrónico es correcto.</color>"
                },
                {"ShowMyData_EmailTitle", "Correo electrónico"},
                {"ShowMyData_EnterCode", "Introducir código"},
                {"ShowMyData_Submit", "Enviar"},
                {"PrivacySettings_TermsOfService", "Condiciones del servicio"},
                {"PrivacySettings_PrivacySettings", "Política de privacidad"},
                {"PrivacySettings_ChangeConsentStatus", "Cambiar estado del consentimiento"},
                {"PrivacySettings_DeleteMyData", "Borrar mis datos"},
                {"PrivacySettings_ShowMyData", "Mostrar mis datos"},
                {"DeleteMyData_Title", "Borrar mis datos"},
                {
                    "DeleteMyData_Body",
                    "<color=#91959D>Si borras tus datos, perderás todo el progreso y no podrás continuar con tu partida actual.</color>"
                },
                {"DeleteMyData_ConfirmationBody", "¿Seguro que quieres borrar tus datos?"},
                {"DeleteMyData_Yes", "Sí"},
                {"DeleteMyData_Cancel", "Cancelar"},
                {"DeleteMyDataConfirmation_Title", "La eliminación de tus datos es irreversible."},
                {
                    "DeleteMyDataConfirmation_Body",
                    "<color=#91959D>Perderás todo tu progreso y el juego se reiniciará.</color>"
                },
                {
                    "DeleteMyDataConfirmation_ConfirmationBody",
                    "<b>¿Quieres continuar?</b>"
                },
                {"DeleteMyDataConfirmation_Yes", "Sí"},
                {"DeleteMyDataConfirmation_Cancel", "Cancelar"},
                {"DeletedData_Title", "¡Lamentamos que te vayas!"},
                {
                    "DeletedData_Body",
                    "<color=#91959D>Hemos puesto tu solicitud de eliminación de datos a la cola.\n\nSi quieres volver a jugar, vuelve a iniciar la aplicación.</color>"
                },
                {"DeletedData_Ok", "ACEPTAR"},
                {"Success_Title", "éxito"},
                {
                    "Success_Body",
                    "<color=#91959D>Se ha verificado el correo electrónico. Pronto te enviaremos una copia de tus datos al correo electrónico.</color>"
                },
                {"Success_Ok", "ACEPTAR"},
                {"Confirmation_Title", "Confirmación"},
                {
                    "Confirmation_Body",
                    "<color=#91959D>Introduzca el código de verificación que ha recibido en el campo a continuación para recibir sus datos. Esto puede tardar un tiempo; asegúrese de revisar su carpeta de correo no deseado si no lo recibe.\n\nSi aún no ha recibido un código, toque Solicitar nuevo código y se enviará uno nuevo al correo electrónico proporcionado.</color>"
                },
                {"Confirmation_Code", "Código"},
                {"Confirmation_RequestNewCode", "Solicitar código nuevo"},
                {"Confirmation_Submit", "Enviar"},
                {
                    "Error_Body",
                    "La acción que intentas llevar a cabo requiere una conexión a Internet activa. Comprueba tu conexión y vuelve a intentarlo."
                },
                {"Error_Title", "Error de conexión"},
                {"Error_Ok", "ACEPTAR"},
                {
                    "Connection_Error_Body",
                    "La acción que intentas llevar a cabo requiere una conexión a Internet activa. Comprueba tu conexión y vuelve a intentarlo."
                },
                {"Connection_Error_Title", "Error de conexión"},
                {"Connection_Error_Ok", "ACEPTAR"},
                {"ShowMyData_EmailMessage", "Introduce un correo electrónico válido."},
                {"Confirmation_CodeMessage", "Introduce un código válido."}
            };
        }
    }
}
