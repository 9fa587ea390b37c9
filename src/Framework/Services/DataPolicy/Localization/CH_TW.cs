/*
 * Provides the Traditional Chinese wording of the data-policy screens: the constructor assigns the
 * inherited phraseMap a dictionary keyed by the Phrase constants, and the overrides identify the
 * language as CH_TW and ask for a custom font. Keys, rich-text tags, link IDs and {n} placeholders
 * mirror the other translators; only the displayed text is localized.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Same shape as CH: a Translator subclass whose only state is the map inherited from the base
    /// class.
    /// </summary>
    public class CH_TW : Translator
    {
        /// <summary>
        /// Reports SupportedLanguage.CH_TW, the value CreateTranslator maps to this class; a
        /// mismatch would leave an instance claiming a language it was not built for.
        /// </summary>
        public override SupportedLanguage Language { get { return SupportedLanguage.CH_TW; } }
        /// <summary>
        /// True, as for CH; translators without this override use the base class value.
        /// </summary>
        public override bool NeedsCustomFont { get { return true; } }

        /// <summary>
        /// Each call builds a fresh dictionary, so changing one CH_TW instance's map leaves other
        /// instances untouched.
        /// </summary>
        public CH_TW()
        {
            // Every Phrase key occurs once here; because the initializer uses Add, a second entry
            // for an existing key would throw when the translator is created. The link IDs
            // tosLink, privacyPolicyLink and legalAds stay untranslated inside the tags, matching
            // the other languages. {1} occurs three times in Notice_BodyForExistingPlayers and {0}
            // twice in Notice_BodyForNewPlayers; under .NET composite formatting a repeated
            // placeholder needs no extra argument.
            phraseMap = new Dictionary<string, string>
            {
                // Notice
                {Phrase.Notice_Title, "注意"},
                {Phrase.Notice_BodyForNewPlayers, "<color=#91959D>點擊「接受」即表示，你同意{0}的<color=#1078FC><b><link=\"tosLink\">服務條款</link></b></color>並確認遵循{0}的隱<color=#1078FC><b><link=\"privacyPolicyLink\">私權原則</link></b></color>。</color>"},
                {Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0}現在是{1}遊戲系列的一員。點擊「接受」即表示，你同意{1}的<color=#1078FC><b><link=\"tosLink\">服務條款</link></b></color>並確認遵循{1}的隱<color=#1078FC><b><link=\"privacyPolicyLink\">私權原則</link></b></color>。</color>"},
                {Phrase.Notice_Accept, "接受"},
                
                // Consent
                {Phrase.Consent_Title, "同意通知"},
                {Phrase.Consent_Body, "<color=#91959D>保護你的資訊和尊重你的隱私對我們來說非常重要。我們希望你同意在本遊戲中向你展示個性化廣告。我們展示廣告是為了幫助我們提供免費遊戲體驗，而且個性化廣告將更符合你的興趣。\n\n請點擊「同意」以確認你已年滿16歲，並希望收到來自{0}和我們的廣告合作夥伴的個性化廣告。如果你點擊「拒絕」，你將繼續看到廣告，但不會是個性化廣告，除非我們的廣告合作夥伴已在其他應用程式或網站上獲得你的同意。有關更多資訊，請點<color=#1078FC><b><link=\"legalAds\">擊</link></b></color>這裡。"},
                {Phrase.Consent_Accept, "同意"},
                {Phrase.Consent_Deny, "拒絕"},
                {Phrase.Consent_Ok, "確定"},
                {Phrase.Consent_On, "ON"},
                {Phrase.Consent_Off, "OFF"},
                
                // ShowMyData
                {Phrase.ShowMyData_Title, "顯示我的資料"},
                {Phrase.ShowMyData_Body, "<color=#91959D>請在下面輸入你的電子郵件地址以檢視你的資料。我們將向你傳送一個代碼，以驗證你的電子郵件是否正確。</color>"},
                {Phrase.ShowMyData_EmailTitle, "電子郵件："},
                {Phrase.ShowMyData_EnterCode, "輸入代碼"},
                {Phrase.ShowMyData_Submit, "提交"},
                {Phrase.ShowMyData_EmailMessage, "請輸入有效的電子郵件"},
                
                // PrivacySettings
                {Phrase.PrivacySettings_TermsOfService, "服務條款"},
                {Phrase.PrivacySettings_PrivacySettings, "隱私權原則"},
                {Phrase.PrivacySettings_ChangeConsentStatus, "變更同意狀態"},
                {Phrase.PrivacySettings_DeleteMyData, "刪除我的資料"},
                {Phrase.PrivacySettings_ShowMyData, "顯示我的資料"},
                
                // DeleteMyData
                {Phrase.DeleteMyData_Title, "刪除我的資料"},
                {Phrase.DeleteMyData_Body, "<color=#91959D>如果刪除你的資料，你將失去所有進度，並且無法繼續當前的遊戲。</color>"},
                {Phrase.DeleteMyData_ConfirmationBody, "確定要刪除你的資料嗎？"},
                {Phrase.DeleteMyData_Yes, "是"},
                {Phrase.DeleteMyData_Cancel, "取消"},
                
                // DeleteMyDataConfirmation
                {Phrase.DeleteMyDataConfirmation_Title, "刪除資料是不可撤銷的動作。"},
                {Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>你將失去所有進度，並且遊戲將重啟。</color>"},
                {Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>確定嗎？</b>"},
                {Phrase.DeleteMyDataConfirmation_Yes, "是"},
                {Phrase.DeleteMyDataConfirmation_Cancel, "取消"},

                {Phrase.DeletedData_Title, "非常遺憾看到你離開！"},
                {Phrase.DeletedData_Body, "<color=#91959D>你的資料刪除請求已進入佇列中。\n 如果你想再次玩遊戲，請重新啟動該應用程式。</color>"},
                {Phrase.DeletedData_Ok, "確定"},

                {Phrase.Success_Title, "成功"},
                {Phrase.Success_Body, "<color=#91959D>電子郵件驗證成功。你的資料副本很快就會傳送到你的電子郵件地址。</color>"},
                {Phrase.Success_Ok, "確定"},

                {Phrase.Confirmation_Title, "確認"},
                {Phrase.Confirmation_Body, "<color=#91959D>請在以下欄位中輸入收到的驗證碼以接收你的資料。這可能需要一段時間，如果你沒有收到，請務必檢查一下垃圾郵件資料夾。如果你還沒有收到代碼，請點擊「請求新代碼」，系統將向你提供的電子郵件傳送新代碼。</color>"},
                {Phrase.Confirmation_Code, "代碼："},
                {Phrase.Confirmation_RequestNewCode, "請求新代碼"},
                {Phrase.Confirmation_Submit, "提交"},
                {Phrase.Confirmation_CodeMessage, "請輸入有效的代碼"},
                
                {Phrase.Error_Title, "發生了一些問題"},
                {Phrase.Error_Body, "我們無法處理你的請求。請檢查你的連線並重試"},
                {Phrase.Error_Ok, "確定"},

                {Phrase.Connection_Error_Title, "連線錯誤"},
                {Phrase.Connection_Error_Body, "你嘗試執行的動作需要有效的網路連線。請檢查你的連線並重試。"},
                {Phrase.Connection_Error_Ok, "確定"},
            };
        }
    }
}
