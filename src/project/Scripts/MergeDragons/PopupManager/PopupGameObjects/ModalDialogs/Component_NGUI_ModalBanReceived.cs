using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalBanReceived : MonoBehaviour, IModalDialog
{
    public UILabel reportReasonLabel;
    public UILabel countDownLabel;

    private System.DateTime expireTime;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        UserStateData userStateData = (definition as ModalBanReceivedDefinition).userStateData;
        LorraVex.GetInstogramService().SetUserInformed();
        
        reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userStateData);

        if (userStateData.IsBannedPermanently())
        {
            countDownLabel.text = "∞";
        }
        else if (userStateData.expireTimestamp != null)
        {
            // ReSharper disable once PossibleInvalidOperationException
            expireTime = TimeUtils.FromEpochSeconds((long) userStateData.expireTimestamp);                
            UpdateCountdownLabel();
        }
        else
        {
            countDownLabel.text = "...";
        }
        
        GGAnalyticsHelper.SendUIEvent("ban_received_popup", "visible");
    }
    
    private void UpdateCountdownLabel()
    {
        if (!gameObject.activeInHierarchy) 
        {
            return;
        }
		
        System.DateTime utcNow = System.DateTime.UtcNow;
        utcNow = utcNow.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
		System.TimeSpan span = expireTime - utcNow;

        if (span.TotalSeconds <= 0)
        {
            OnExitClicked();
            return;
        }
		
        string countdownStr = string.Empty;

        if (span.Days > 0)
        {
            countdownStr = string.Format("{0}d {1}h {2}m", span.Days, span.Hours, span.Minutes);
        }
        else if (span.Hours > 0)
        {
            countdownStr = string.Format("{0}h {1}m", span.Hours, span.Minutes);
        }
        else
        {
            countdownStr = string.Format("{0}m {1}s", span.Minutes, span.Seconds);
        }

        countDownLabel.text = countdownStr;

        Invoke(nameof(UpdateCountdownLabel), 1);
    }
    
    private void OnDisable()
    {
        CancelInvoke();
    }
    
    public void OnActionButtonClicked()
    {
        GGHelpshiftUtils.ShowHelpshift();
        
        if (gameObject == null)
        {
            return;
        }
        
        Component_NGUI_UITransition mTransition = GetComponent<Component_NGUI_UITransition>();
        mTransition.Hide();
        AudioManager.PlayDialogClosedSound();
    }
    
    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }
                
        Component_NGUI_UITransition mTransition = GetComponent<Component_NGUI_UITransition>();
        mTransition.Hide();                
        AudioManager.PlayDialogClosedSound();
    }
}
