/*
 * Shows one selectable report reason: Init stores the reason, fills in the localized label and
 * sets the toggle, and a click passes the reason to the stored callback and plays a sound.
 */
using UnityEngine;
using System;

public class Component_NGUI_FriendReportReason : MonoBehaviour
{
    public UILabel reasonLabel;

    private Action<string> _onReportReasonClicked;
    private string _reason;

    public void Init(bool selectedByDefault, string reason, string localizationKey, Action<string> onReportReasonClicked)
    {
        _reason = reason;
        _onReportReasonClicked = onReportReasonClicked;
        reasonLabel.text = I2.Loc.ScriptLocalization.Get(localizationKey); 
        
        GetComponent<UIToggle>().Set(selectedByDefault);
    }
    
    public void OnReasonClicked()
    {
        // Init must run first, or the null callback throws a NullReferenceException.
        _onReportReasonClicked(_reason);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }
}
