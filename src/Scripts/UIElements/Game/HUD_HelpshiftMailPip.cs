using UnityEngine;
using Helpshift;

public class HUD_HelpshiftMailPip : MonoBehaviour 
{
	private UISprite[] renderers;

	// Use this for initialization
	private void Start () 
	{
		renderers = GetComponentsInChildren<UISprite>();
		HideSprites();

		Singleton<GGHelpshiftDelegate>.Instance.SubscribeToNotificationCountChange(Event_HasNumberOfMessagesChanged);

		PollForMessages();
	}

	private void OnDestroy()
	{
		if (Singleton<GGHelpshiftDelegate>.Exists)
		{
			Singleton<GGHelpshiftDelegate>.Instance.UnsubscribeToNotificationCountChange(Event_HasNumberOfMessagesChanged);
		}
	}

    public void Event_HasNumberOfMessagesChanged(int numMessages)
    {
        Event_HasMessagesPollCompleted(numMessages > 0);
    }

	public void Event_HasMessagesPollCompleted(bool hasMessages)
	{
		if (hasMessages)
			ShowSprites();
		else
		{
			HideSprites();
			Destroy(this);
		}
	}

	private void PollForMessages()
	{
        HelpshiftSdk.getInstance().requestUnreadMessagesCount(true);

	}
	
	private void HideSprites()
	{
		ToggleSprites(false);
	}

	private void ShowSprites()
	{
		ToggleSprites(true);
	}

	private void ToggleSprites(bool on)
	{
		if (renderers == null)
		{
			Destroy(this);
			return;
		}

		foreach(UISprite renderer in renderers)
			renderer.enabled = on;
	}
}
