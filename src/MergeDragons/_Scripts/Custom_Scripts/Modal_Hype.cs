/*
 * Shows a one-off promotional popup to players in the "VIPER_USER" segment. Two integers in
 * LorraVex's DB cap how often it appears. The title, description and confirm texts come from
 * HypeConstants for the current language code rather than from the localization sheets. Showing
 * and closing each send an analytics event.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class Modal_Hype : MonoBehaviour
{
    [SerializeField] private Component_NGUI_UITransition transition;

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descLabel;
    [SerializeField] private UILabel confirmLabel;

    public void Show(List<string> segments)
    {
        int hypePopupShown = LorraVex.GetDB().GetInt("hypePopupShown", 0);
        int hypePopupMaxShowCount = LorraVex.GetDB().GetInt("hypePopupMaxShowCount", 0);

        // Both stored values default to 0, so with no stored maximum the condition is never met.
        // With a max of 2, the popup appears on the first two qualifying calls, and the counter is
        // then written back as 1 and then 2.
        if (segments.Contains("VIPER_USER") && hypePopupShown < hypePopupMaxShowCount)
        {
            SetTitle(HypeConstants.GetTitle(LocalizationManager.CurrentLanguageCode));
            SetDesc(HypeConstants.GetDesc(LocalizationManager.CurrentLanguageCode));
            SetConfirm(HypeConstants.GetConfirm(LocalizationManager.CurrentLanguageCode));

            transition.Show();
            LorraVex.GetDB().SetInt("hypePopupShown", hypePopupShown + 1, true);
            GGAnalyticsHelper.SendHypeEvent("hype", "visible");
        }
    }

    public void Hide()
    {
        // The close event is sent on every Hide, even if Show never displayed the popup.
        transition.Hide();
        GGAnalyticsHelper.SendHypeEvent("hype", "close");
    }

    private void SetTitle(string title)
    {
        titleLabel.text = title;
    }

    private void SetDesc(string desc)
    {
        descLabel.text = desc;
    }

    private void SetConfirm(string confirm)
    {
        confirmLabel.text = confirm;
    }
}
