namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// The data policy (GDPR) service: terms of service, consent and personal data requests.
    /// </summary>
    public interface IGDPRClientService
    {
        bool ShowPrivacyPolicySettings();
    }
}
