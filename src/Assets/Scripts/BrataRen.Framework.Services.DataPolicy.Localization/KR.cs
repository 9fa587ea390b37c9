/*
 * Carries the Korean text for the data-policy screens. The constructor fills phraseMap, Language
 * returns SupportedLanguage.KR, and NeedsCustomFont is fixed at true. The keys are the same ones
 * used by the other translator classes, grouped by screen in the same order as JP. Tags, link ids
 * and {0}/{1} markers in the phrases must be kept as they are when the Korean wording is edited.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// A Translator subclass that supplies values only. Like JP, it overrides both Language and
    /// NeedsCustomFont.
    /// </summary>
    public class KR : Translator
    {
        /// <summary>
        /// Reports the table as Korean. This has to be kept in line with the strings by hand.
        /// </summary>
        public override SupportedLanguage Language
        {
            get { return SupportedLanguage.KR; }
        }

        /// <summary>
        /// Always true for KR, matching JP, while ES, FR and IT keep the base class's value.
        /// </summary>
        public override bool NeedsCustomFont
        {
            get { return true; }
        }

        /// <summary>
        /// Creates this instance's own dictionary and assigns it to phraseMap. No other member
        /// changes it afterwards.
        /// </summary>
        public KR()
        {
            // Entries go through Dictionary.Add, so a duplicated key throws ArgumentException when
            // a KR object is built. The Notice bodies put {0} or {1} directly before 의 and the
            // link, so each marker stays attached to the right particle.
            // Notice_BodyForExistingPlayers uses both markers, and the new-player text uses only
            // {0}. DeletedData_Body uses a single "\n" where the ES, FR and IT tables use "\n\n".
            // Error_Body and Connection_Error_Body differ here, as they do in JP.
            phraseMap = new Dictionary<string, string>
            {
                {"Notice_Title", "알림"},
                {
                    "Notice_BodyForNewPlayers",
                    "<color=#91959D>수락 버튼을 탭함으로써, 당신은 {0}의<color=#1078FC><b><link=\"tosLink\">서비스 약관</link></b></color>에 동의하고 {0}의<color=#1078FC><b><link=\"privacyPolicyLink\">개인정보 보호정책이</link></b></color> 적용된다는 사실을 인지하게 됩니다. </color>"
                },
                {
                    "Notice_BodyForExistingPlayers",
                    "<color=#91959D>{0}은(는) {1} 계열 게임입니다. 수락 버튼을 탭함으로써, 당신은 {1}의<color=#1078FC><b><link=\"tosLink\">서비스 약관에</link></b></color> 동의하고 {1}의<color=#1078FC><b><link=\"privacyPolicyLink\">개인정보 보호정책</link></b></color>이 적용된다는 사실을 인지하게 됩니다. </color>"
                },
                {"Notice_Accept", "수락"},
                {"Consent_Title", "동의 알림"},
                {
                    "Consent_Body",
                    "<color=#91959D>당신의 정보를 보호하고 개인정보를 존중하는 것은 저희에게 아주 중요한 일입니다. 따라서 본 게임에서 개인 맞춤 광고를 보여주는 것에 대한 동의를 구하고자 합니다. 저희는 무료 게임 경험을 제공하기 위해 광고를 표시하고 있으며, 개인 맞춤 광고는 당신의 관심사에 맞는 내용들을 제공할 것입니다.\n\"동의\"를 클릭해서 본인의 나이가 16세 이상이며 {0} 및 저희 광고 파트너사들로부터 개인 맞춤 광고를 받길 원한다는 사실을 확인해 주십시오. \"거부\"를 클릭하면 계속해서 광고는 보이지만, 개인 맞춤 광고는 제공되지 않습니다. 다만 다른 앱이나 사이트에서 당신의 동의를 얻은 저희 광고 파트너사들이 개인 맞춤 광고를 제공하는 경우가 있을 수도 있습니다. 더 자세한 내용은<color=#1078FC><b><link=\"legalAds\">여기</link></b></color>를 클릭해서 확인하세요.</color>"
                },
                {"Consent_Accept", "동의"},
                {"Consent_Deny", "거절"},
                {"Consent_Ok", "확인"},
                {"Consent_On", "ON"},
                {"Consent_Off", "OFF"},
                {"ShowMyData_Title", "내 정보 보기"},
                {
                    "ShowMyData_Body",
                    "<color=#91959D>당신의 정보를 확인하려면 아래에 이메일 주소를 입력하세요. 당신의 이메일이 맞는지 확인하는 코드가 발송될 것입니다.</color>"
                },
                {"ShowMyData_EmailTitle", "이메일:"},
                {"ShowMyData_EnterCode", "코드 입력"},
                {"ShowMyData_Submit", "제출"},
                {"ShowMyData_EmailMessage", "올바른 이메일 주소를 입력하세요."},
                
                {"PrivacySettings_TermsOfService", "서비스 약관"},
                {"PrivacySettings_PrivacySettings", "개인정보 보호정책"},
                {"PrivacySettings_ChangeConsentStatus", "동의 상태 변경"},
                {"PrivacySettings_DeleteMyData", "내 정보 삭제"},
                {"PrivacySettings_ShowMyData", "내 정보 보기"},
                
                {"DeleteMyData_Title", "내 정보 삭제"},
                {
                    "DeleteMyData_Body",
                    "<color=#91959D>당신의 정보를 삭제하면, 모든 진행 상황이 사라지고 현재 게임을 계속할 수 없게 됩니다.</color>"
                },
                {"DeleteMyData_ConfirmationBody", "정말 당신의 정보를 삭제하시겠습니까?"},
                {"DeleteMyData_Yes", "예"},
                {"DeleteMyData_Cancel", "취소"},
                {"DeleteMyDataConfirmation_Title", "삭제된 정보는 복구할 수 없습니다."},
                {
                    "DeleteMyDataConfirmation_Body",
                    "<color=#91959D>모든 진행 상황이 사라지고 게임은 다시 시작됩니다.</color>"
                },
                {
                    "DeleteMyDataConfirmation_ConfirmationBody",
                    "<b>정말 그렇게 하시겠습니까?</b>"
                },
                {"DeleteMyDataConfirmation_Yes", "예"},
                {"DeleteMyDataConfirmation_Cancel", "취소"},
                
                {"DeletedData_Title", "떠나신다니 마음이 아픕니다!"},
                {
                    "DeletedData_Body",
                    "<color=#91959D>당신의 정보 삭제 요청은 대기 상태에 들어갔습니다.\n다시 플레이하고 싶다면, 애플리케이션을 다시 실행해주세요.</color>"
                },
                {"DeletedData_Ok", "확인"},
                
                {"Success_Title", "성공"},
                {
                    "Success_Body",
                    "<color=#91959D>이메일 확인 성공. 당신의 정보 사본이 당신의 이메일 주소로 곧 발송될 것입니다.</color>"
                },
                {"Success_Ok", "확인"},
                
                {"Confirmation_Title", "확인"},
                {
                    "Confirmation_Body",
                    "<color=#91959D>정보를 받으려면 받은 확인 코드를 아래의 영역에 입력하세요. 시간이 조금 걸릴 수도 있습니다. 만약 이메일을 받지 못했다면, 스팸 메일함을 확인해 주세요. 아직도 코드를 받지 못했다면, 새 코드 요청을 탭하세요. 제공해주신 이메일 주소로 새로운 코드가 발송됩니다.</color>"
                },
                {"Confirmation_Code", "코드:"},
                {"Confirmation_RequestNewCode", "새 코드 요청"},
                {"Confirmation_Submit", "제출"},
                {"Confirmation_CodeMessage", "올바른 코드를 입력하세요."},
                
                {"Error_Title", "문제가 발생했습니다."},
                {"Error_Body", "요청을 처리하지 못했습니다. 연결을 확인하고 다시 시도하세요."},
                {"Error_Ok", "확인"},
                
                {"Connection_Error_Title", "연결 오류"},
                {
                    "Connection_Error_Body",
                    "방금 액션을 수행하려면 인터넷 연결이 필요합니다. 연결을 확인하고 다시 시도하세요."
                },
                {"Connection_Error_Ok", "확인"}
            };
        }
    }
}
