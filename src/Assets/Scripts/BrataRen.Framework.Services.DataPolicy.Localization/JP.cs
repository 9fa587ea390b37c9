/*
 * Provides the Japanese phrases for the data-policy screens. It pairs each key with a phrase in
 * phraseMap, reports SupportedLanguage.JP, and answers true to NeedsCustomFont. The keys match
 * those in ES, FR, IT and KR, though they are listed in a different order and grouped by screen
 * with blank lines. Rich-text tags and {0}/{1} markers inside the phrases must be preserved.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// A data-only Translator subclass. Unlike ES, FR and IT, it overrides NeedsCustomFont as well
    /// as Language.
    /// </summary>
    public class JP : Translator
    {
        /// <summary>
        /// Labels the table as Japanese. Nothing ties this value to the strings below except
        /// keeping them consistent by hand.
        /// </summary>
        public override SupportedLanguage Language
        {
            get { return SupportedLanguage.JP; }
        }

        /// <summary>
        /// Fixed at true and independent of the phrase contents. KR is the only other class in this
        /// namespace that overrides it the same way.
        /// </summary>
        public override bool NeedsCustomFont
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the table once per instance. Nothing in the class changes phraseMap after this
        /// assignment.
        /// </summary>
        public JP()
        {
            // The order of entries does not affect dictionary lookup, so grouping
            // ShowMyData_EmailMessage with the ShowMyData keys, and Confirmation_CodeMessage with
            // the Confirmation keys, is layout only. A repeated key would still make Add throw
            // ArgumentException during construction. Unlike the ES, FR and IT tables, Error_Body
            // and Connection_Error_Body hold different text here. Labels such as
            // ShowMyData_EmailTitle end in a full-width colon. In the Notice bodies, the {0}/{1}
            // markers come before の and the links, so the values fill in where Japanese grammar
            // needs them.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "お知らせ"},
                {
                    "Notice_BodyForNewPlayers",
                    "<color=#91959D>「承諾」をタップすると、{0}の<color=#1078FC><b><link=\"tosLink\">利用規約</link></b></color>および{0}の<color=#1078FC><b><link=\"privacyPolicyLink\">プライバシーポリシー</link></b></color>の適用に同意したこととみなされます。</color>"
                },
                {
                    "Notice_BodyForExistingPlayers",
                    "<color=#91959D>{0}が{1}のゲームに仲間入りしました。「承諾」をタップすることで、{1}の<color=#1078FC><b><link=\"tosLink\">利用規約</link></b></color>および{1}の<color=#1078FC><b><link=\"privacyPolicyLink\">プライバシーポリシー</link></b></color>に同意したこととみなされます。</color>"
                },
                {"Notice_Accept", "許可する"},
                {"Consent_Title", "同意に関するお知らせ"},
                {
                    "Consent_Body",
                    "<color=#91959D>あなたのプライバシーを尊重し情報を保護することは、弊社にとって極めて重要な事項です。このゲーム内で、パーソナライズ広告を表示することへの同意をあなたからいただければと思います。基本プレイ無料を実現するために、弊社は広告表示を採用しています。そしてパーソナライズ広告とは、あなたの趣味/趣向に合った内容の広告を表示する手段です。\n「Agree（同意/OK）」をタップ/クリックしてください。あなたは16歳以上で、{0}と広告パートナーからのパーソナライズ広告を受け取ることに同意したことになります。「Decline（断る/辞退）」をタップ/クリックすると、引き続き広告は表示されますが、パーソナライズ化はされません。ただし、他のアプリやサイトであなたからの同意を得ているパートナー会社からの広告の場合は、パーソナライズ化された広告が表示されることがあります。詳しい内容をお知りになりたい場合は、<color=#1078FC><b><link=\"legalAds\">こちら</link></b></color>をタップ/クリックしてください。</color>"
                },
                {"Consent_Accept", "同意"},
                {"Consent_Deny", "拒否"},
                {"Consent_Ok", "Ok"},
                {"Consent_On", "ON"},
                {"Consent_Off", "OFF"},
                {"ShowMyData_Title", "データを表示"},
                {
                    "ShowMyData_Body",
                    "<color=#91959D>データをご覧いただくには、下の空欄にメールアドレスをご入力ください。メールアドレスの認証に必要なコードを送信します。</color>"
                },
                {"ShowMyData_EmailTitle", "メールアドレス："},
                {"ShowMyData_EnterCode", "コードを入力"},
                {"ShowMyData_Submit", "送信"},
                {"ShowMyData_EmailMessage", "有効なメールアドレスを入力してください"},
                
                {"PrivacySettings_TermsOfService", "利用規約"},
                {"PrivacySettings_PrivacySettings", "プライバシーポリシー"},
                {"PrivacySettings_ChangeConsentStatus", "同意状況を変更する"},
                {"PrivacySettings_DeleteMyData", "データを削除"},
                {"PrivacySettings_ShowMyData", "データを表示"},
                
                {"DeleteMyData_Title", "データを削除"},
                {
                    "DeleteMyData_Body",
                    "<color=#91959D>データを削除すると、すべての進行状況を失い、現在のゲームを続けることができなくなります。</color>"
                },
                {"DeleteMyData_ConfirmationBody", "データを本当に削除しますか？"},
                {"DeleteMyData_Yes", "はい"},
                {"DeleteMyData_Cancel", "キャンセル"},
                {"DeleteMyDataConfirmation_Title", "削除したデータは、復元できません。"},
                {
                    "DeleteMyDataConfirmation_Body",
                    "<color=#91959D>全ての進行状況を失い、ゲームは再起動します。</color>"
                },
                {
                    "DeleteMyDataConfirmation_ConfirmationBody",
                    "<b>それでも続けますか？</b>"
                },
                {"DeleteMyDataConfirmation_Yes", "はい"},
                {"DeleteMyDataConfirmation_Cancel", "キャンセル"},
                
                {"DeletedData_Title", "あなたがいなくなると寂しくなります！"},
                {
                    "DeletedData_Body",
                    "<color=#91959D>データ削除のリクエストがキューに追加されました。\n 再度プレイするには、アプリを再起動してください。.</color>"
                },
                {"DeletedData_Ok", "OK"},
                
                {"Success_Title", "成功"},
                {
                    "Success_Body",
                    "<color=#91959D>メールアドレスの認証に成功しました。データのコピーが間もなくメールアドレスに届きます。</color>"
                },
                {"Success_Ok", "OK"},
                
                {"Confirmation_Title", "確認"},
                {
                    "Confirmation_Body",
                    "<color=#91959D>受信した認証コードを下の空欄に入力してください。あなたのデータをお届けします。お届けには少々時間がかかる場合がございます。受信できなかった場合は、スパムフォルダーもご確認ください。コードをまだお手持ちでない場合は、「新しいコードをリクエスト」をタップのいただくと、登録済みのメールに新しいコードが送信されます。</color>"
                },
                {"Confirmation_Code", "コード："},
                {"Confirmation_RequestNewCode", "新しいコードをリクエスト"},
                {"Confirmation_Submit", "送信"},
                {"Confirmation_CodeMessage", "有効なコードを入力してください"},
                
                {"Error_Title", "エラーが発生しました"},
                {
                    "Error_Body",
                    "リクエストを処理できませんでした。インターネット接続をご確認の上、再度お試しください"
                },
                {"Error_Ok", "OK"},
                
                {"Connection_Error_Title", "インターネット接続エラー"},
                {
                    "Connection_Error_Body",
                    "そのアクションを実行するには、インターネット接続が必要です。インターネット接続の状態をご確認の上、再度お試しください。"
                },
                {"Connection_Error_Ok", "OK"}
            };
        }
    }
}
