/*
 * A singleton that receives Helpshift callbacks and relays the unread-message count to subscribed
 * listeners. Ending a session requests a fresh count, and the answer arrives through
 * didReceiveUnreadMessagesCount.
 */
using System;
using UnityEngine;

public class GGHelpshiftDelegate : Singleton<GGHelpshiftDelegate>
{
    private Action<int> onNotificationCountChanged = null;

    //called when a new conversation is started
    public void newConversationStarted(string newConversationMessage)
    {
        BrataRen.MergeDragons.LorraVex.GetPushNotification().Register();
    }

    //called when helpshift returns the unread count
    public void didReceiveUnreadMessagesCount(string countString)
    {
        int count = -1;
        // TryParse writes 0 on failure, overwriting the -1 above, so unparsable text reaches
        // subscribers as 0.
        int.TryParse(countString, out count);

        if (onNotificationCountChanged != null)
            onNotificationCountChanged(count);
    }

    public void helpshiftSessionEnded()
    {
        Debug.Log("Helpshit Session Ended");
        Helpshift.HelpshiftSdk.getInstance().requestUnreadMessagesCount(true);
    }

    public void SubscribeToNotificationCountChange(Action<int> callback)
    {
        // Delegate combine: a callback added twice is invoked twice until it is removed twice.
        onNotificationCountChanged += callback;
    }

    public void UnsubscribeToNotificationCountChange(Action<int> callback)
    {
        onNotificationCountChanged -= callback;
    }
}
