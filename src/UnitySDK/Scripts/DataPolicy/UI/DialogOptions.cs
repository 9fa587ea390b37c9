namespace BrataRen.Framework.Services.DataPolicy.UI
{
    // The options a data policy dialog is shown with (the keys of its options dictionary).
    public enum DialogOptions
    {
        CONFIRMATION_EMAIL,
        SHOW_ENTER_EMAIL_ERROR,
        SHOW_WITH_ALLOW_DENY,
        CONSENT_STATUS,
        SKIP_CONSENT,
        CONNECTION_ERROR,
        EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO
    }
}
