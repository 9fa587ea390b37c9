/*
 * Supplies the Simplified Chinese strings for the data-policy screens by filling the inherited
 * phraseMap with one translated value per Phrase key inside the constructor. The two property
 * overrides report which SupportedLanguage the map belongs to and that this text wants a custom
 * font. Each value keeps the same rich-text color, bold and link tags and the same {0}/{1}
 * placeholders as the other translators, so only the visible words differ.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Derives from Translator, whose phraseMap field this class assigns; it adds no members of its
    /// own beyond the two overrides and the constructor.
    /// </summary>
    public class CH : Translator
    {
        /// <summary>
        /// Must stay equal to the case in CreateTranslator that builds a CH, so the language a
        /// caller asked for matches the one the instance reports.
        /// </summary>
        public override SupportedLanguage Language { get { return SupportedLanguage.CH; } }
        /// <summary>
        /// Returns true here; DE and EN do not override this property, so they keep whatever the
        /// base Translator returns.
        /// </summary>
        public override bool NeedsCustomFont { get { return true; } }
        
        /// <summary>
        /// Builds a new dictionary on every construction, so each CH instance starts with its own
        /// map.
        /// </summary>
        public CH()
        {
            // The collection initializer calls Add for each pair, so a key written twice makes
            // this constructor throw instead of replacing the earlier text; each of the 50 Phrase
            // keys appears exactly once. Notice_BodyForExistingPlayers needs two format values,
            // {0} and {1}, while Notice_BodyForNewPlayers and Consent_Body need only {0}.
            phraseMap = new Dictionary<string, string>
            {
                // Notice
                {Phrase.Notice_Title, "通知"},
                {Phrase.Notice_BodyForNewPlayers, "<color=#91959D>点击“接受”即表示您同意{0}的<color=#1078FC><b><link=\"tosLink\">服务条款</link></b></color>并确认遵守{0}的<color=#1078FC><b><link=\"privacyPolicyLink\">隐私政策。</link></b></color></color>"},
                {Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0}现在是游戏{1}系列的一部分。点击“接受”即表示您同意{1}的<color=#1078FC><b><link=\"tosLink\">服务条款</link></b></color>并确认遵守{1}的<color=#1078FC><b><link=\"privacyPolicyLink\">隐私政策。</link></b></color></color>"},
                {Phrase.Notice_Accept, "接受"},
                
                // Consent
                {Phrase.Consent_Title, "同意通知"},
                {Phrase.Consent_Body, "<color=#91959D>保护您的信息和尊重您的隐私对我们来说非常重要。我们希望您同意在此游戏中向您展示个性化广告。我们显示广告是为了帮助我们提供免费游戏体验，而且个性化广告更符合您的兴趣爱好。\n请点击“同意”以确认您已年满16岁，并希望从{0}和我们的广告合作伙伴获得个性化广告。如果您点击“拒绝”，您将继续看到广告，但它们不会被个性化，除非这些广告是由已经在其他应用或网站上获得您同意的我方广告合作伙伴提供。有关更多信息，请点击<color=#1078FC><b><link=\"legalAds\">此处</link></b></color>。</color>"},
                {Phrase.Consent_Accept, "同意"},
                {Phrase.Consent_Deny, "拒绝"},
                {Phrase.Consent_Ok, "确定"},
                {Phrase.Consent_On, "ON"},
                {Phrase.Consent_Off, "OFF"},
                
                // Show My Data
                {Phrase.ShowMyData_Title, "显示我的数据"},
                {Phrase.ShowMyData_Body, "<color=#91959D>请在下方输入您的电子邮件地址以查看数据。我们将发送一个代码，以验证您的电子邮件是否正确。</color>"},
                {Phrase.ShowMyData_EmailTitle, "电子邮件："},
                {Phrase.ShowMyData_EnterCode, "输入代码"},
                {Phrase.ShowMyData_Submit, "提交"},
                {Phrase.ShowMyData_EmailMessage, "请输入有效的电子邮件"},
                
                // PrivacySettings
                {Phrase.PrivacySettings_TermsOfService, "服务条款"},
                {Phrase.PrivacySettings_PrivacySettings, "隐私政策"},
                {Phrase.PrivacySettings_ChangeConsentStatus, "更改同意状态"},
                {Phrase.PrivacySettings_DeleteMyData, "删除我的数据"},
                {Phrase.PrivacySettings_ShowMyData, "显示我的数据"},

                // Delete My Data
                {Phrase.DeleteMyData_Title, "删除我的数据"},
                {Phrase.DeleteMyData_Body, "<color=#91959D>如果删除数据，您将丢失所有进度，无法继续当前游戏。</color>"},
                {Phrase.DeleteMyData_ConfirmationBody, "确定要删除数据吗？"},
                {Phrase.DeleteMyData_Yes, "是"},
                {Phrase.DeleteMyData_Cancel, "取消"},
                
                // Delete My Data Confirmation
                {Phrase.DeleteMyDataConfirmation_Title, "删除数据的操作是不可撤销的。"},
                {Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>您将丢失所有进度，游戏将重新开始。</color>"},
                {Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>确定吗？</b>"},
                {Phrase.DeleteMyDataConfirmation_Yes, "是"},
                {Phrase.DeleteMyDataConfirmation_Cancel, "取消"},

                  
                {Phrase.DeletedData_Title, "很抱歉看到您离开！"},
                {Phrase.DeletedData_Body, "<color=#91959D>您的数据删除请求已排入队列中。\n如果您想再次玩游戏，请重新启动该应用程序。</color>"},
                {Phrase.DeletedData_Ok, "确定"},

                {Phrase.Success_Title, "成功"},
                {Phrase.Success_Body, "<color=#91959D>电子邮件验证成功。系统将立即向您的电子邮件地址发送数据。</color>"},
                {Phrase.Success_Ok, "确定"},

                {Phrase.Confirmation_Title, "确认"},
                {Phrase.Confirmation_Body, "<color=#91959D>请在下方字段中输入您收到的验证码，以接收数据。这可能需要一点时间 - 如果没有收到，请务必检查垃圾邮件文件夹。如果仍未收到代码，请点击“请求新代码”，新代码将发送到提供的电子邮件。</color>"},
                {Phrase.Confirmation_Code, "代码："},
                {Phrase.Confirmation_RequestNewCode, "请求新代码"},
                {Phrase.Confirmation_Submit, "提交"},
                {Phrase.Confirmation_CodeMessage, "请输入虚拟代码"},
                
                {Phrase.Error_Title, "出现问题"},
                {Phrase.Error_Body, "我们无法处理您的请求。请检查您的连接，然后重试"},
                {Phrase.Error_Ok, "确定"},


                {Phrase.Connection_Error_Title, "连接错误"},
                {Phrase.Connection_Error_Body, "您尝试执行的操作需要有效的Internet连接。请检查您的连接，然后重试。"},
                {Phrase.Connection_Error_Ok, "确定"},

            };
        }
    }
}
