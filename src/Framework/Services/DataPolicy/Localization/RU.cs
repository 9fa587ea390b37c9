/*
 * Supplies the Russian phrase table for the Translator singleton, under the same keys that the
 * dialogs request through GetPhrase. The base class does all lookup, formatting, JSON overriding
 * and font loading. This type only fills phraseMap in its constructor and reports its language and
 * its need for a custom font.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Inherits GetPhrase, SetTranslationsFromJSON and GetCustomFontAsset unchanged; it only
    /// replaces the phrase data and the two virtual properties.
    /// </summary>
    public class RU : Translator
    {
        /// <summary>
        /// Replaces the empty map from the base field initializer. SetTranslationsFromJSON can
        /// later overwrite only keys defined here and logs a warning for any other key, so a new
        /// phrase must be added to this table before a JSON payload can supply its text.
        /// </summary>
        public RU()
        {
            // Entries with {0} or {1} are filled by string.Format in the GetPhrase overload that
            // takes arguments: ConsentDialog passes one argument for Consent_Body, and
            // Notice_BodyForExistingPlayers uses two slots. Because of that formatting, any
            // literal brace added to such an entry would have to be doubled. The values carry
            // TextMesh Pro rich-text tags. The link ids tosLink, privacyPolicyLink and legalAds
            // are identifiers rather than shown text, and ConsentDialog rewrites privacyPolicyLink
            // tags to legalAds.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "Примечание"},
                {"Notice_BodyForNewPlayers", "<color=#91959D>Нажав «Принять», вы выражаете согласие с <color=#1078FC><b><link=\"tosLink\">Условиями предоставления услуг</link></b></color> {0} и <color=#1078FC><b><link=\"privacyPolicyLink\">Политикой конфиденциальности</link></b></color> {0}. </color>"},
                {"Notice_BodyForExistingPlayers", "<color=#91959D>{0} теперь считается продуктом {1}. Нажав «Принять», вы выражаете согласие с  <color=#1078FC><b><link=\"tosLink\">Условиями предоставления услуг</link></b></color> {1} и <color=#1078FC><b><link=\"privacyPolicyLink\">Политикой конфиденциальности</link></b></color> {1}. </color>"},
                {"Notice_Accept", "Принять"},
                {"Consent_Title", "Примечание"},
                {"Consent_Body", "<color=#91959D>Обеспечение защиты информации и конфединциальность — наши главные приоритеты. Требуется ваше согласие, чтобы предоставлять индивидуальные рекламные материалы в игре. Реклама дает возможность наслаждаться игрой беслатно, и подбирается индивидуально для каждого игрока.\nНажмите «Принять», чтобы подтвердить, что вам исполнилось 16 лет, и вы хотели бы получать индивидуальные рекламные предложения от {0} и наших рекламных партнеров. Нажав «Отказ», вы будете получать рекламные предложения без учета ваших персональных данных, кроме предложений от наших партнеров, которые получили ваше согласие на обработку и сбор данных для других приложений. Подробнее <color=#1078FC><b><link=\"legalAds\">здесь</link></b></color>.</color>"},
                {"Consent_Accept", "Согласиться"},
                {"Consent_Deny", "Отклонить"},
                {"Consent_Ok", "Ok"},
                {"Consent_On", "ON"},
                {"Consent_Off", "OFF"},
                {"ShowMyData_Title", "Показать мои данные"},
                {"ShowMyData_Body", "<color=#91959D>Для просмотра персональных данных необходимо указать адрес электронной почты. Мы отправим вам код, который подтвердит подлинность адреса вашей почты.</color>"},
                {"ShowMyData_EmailTitle", "Email:"},
                {"ShowMyData_EnterCode", "Введите код"},
                {"ShowMyData_Submit", "Отправить"},
                {"ShowMyData_EmailMessage", "Пожалуйста, укажите действительный адрес эл. почты"},
                {"PrivacySettings_TermsOfService", "Условия предоставления услуг"},
                {"PrivacySettings_PrivacySettings", "Политика конфиденциальности"},
                {"PrivacySettings_ChangeConsentStatus", "Дать или отозвать согласие"},
                {"PrivacySettings_DeleteMyData", "Удалить мои данные"},
                {"PrivacySettings_ShowMyData", "Показать мои данные"},
                {"DeleteMyData_Title", "Удалить мои данные"},
                {"DeleteMyData_Body", "<color=#91959D>Удалив данные, вы потеряете все ваши достижения и не сможете продолжить текущую игру.</color>"},
                {"DeleteMyData_ConfirmationBody", " Удалить данные?"},
                {"DeleteMyData_Yes", "Да"},
                {"DeleteMyData_Cancel", "Отмена"},
                {"DeleteMyDataConfirmation_Title", "Процесс удаления необратим."},
                {"DeleteMyDataConfirmation_Body", "<color=#91959D>Вы потеряете все достижения, и игру придётся начать сначала.</color>"},
                {"DeleteMyDataConfirmation_ConfirmationBody", "<b>Вы уверены?</b>"},
                {"DeleteMyDataConfirmation_Yes", "Да"},
                {"DeleteMyDataConfirmation_Cancel", "Отмена"},
                {"DeletedData_Title", "Жаль, что вы решили с нами расстаться!"},
                {"DeletedData_Body", "<color=#91959D> Ваш запрос на удаление данных добавлен в очередь.\n Чтобы вернуться в игру, перезапустите приложение.</color>"},
                {"DeletedData_Ok", "ОК"},
                {"Success_Title", "Получилось!"},
                {"Success_Body", "<color=#91959D>Адрес подтверждён. Скоро вы получите письмо с копией ваших персональных данных.</color>"},
                {"Success_Ok", "OK"},
                {"Confirmation_Title", "Подтверждение"},
                {"Confirmation_Body", "<color=#91959D>Пожалуйста, введите код подтверждения, отправленный на ваш адрес электронной почты. Письмо придёт в течение нескольких минут. Если вы не получили письмо, пожалуйста, проверьте папку «Спам». Если вы не получили код, нажмите на кнопку «Отправить новый код» и проверьте указанную почту ещё раз.</color>"},
                {"Confirmation_Code", "Код:"},
                {"Confirmation_RequestNewCode", "Отправить новый код"},
                {"Confirmation_Submit", "Отправить"},
                {"Confirmation_CodeMessage", "Пожалуйста, введите действительный код"},
                {"Error_Title", "Что-то пошло не так"},
                {"Error_Body", "Не удалось обработать запрос. Пожалуйста, проверьте соединение и попытайтесь ещё раз."},
                {"Error_Ok", "OK"},
                {"Connection_Error_Title", "Проблема с соединением"},
                {"Connection_Error_Body", "Для выбранного действия нужно активное подключение к интернету. Проверьте соединение и попытайтесь ещё раз."},
                {"Connection_Error_Ok", "OK"}
            };
        }

        /// <summary>
        /// SwitchTranslation compares this value to skip recreating the instance for the same
        /// language. SetTranslationsFromJSON casts it to SystemLanguage and compares its name with
        /// the JSON language field, switching instance when they differ.
        /// </summary>
        public override SupportedLanguage Language { get { return SupportedLanguage.RU; } }

        /// <summary>
        /// True makes each dialog's Retranslate put the font returned by GetCustomFontAsset on its
        /// TextMesh Pro labels; the base Translator returns false.
        /// </summary>
        public override bool NeedsCustomFont { get { return true; } }
    }
}
