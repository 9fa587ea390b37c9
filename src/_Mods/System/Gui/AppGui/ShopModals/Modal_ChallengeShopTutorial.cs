/*
 * Closes a shop tutorial popup, opens the in-level shop through InLevel_UIEventHandler, and then
 * records a store-open funnel event. Hide deactivates the object when no transition component
 * exists.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Modal_ChallengeShopTutorial : MonoBehaviour
{
	public void OnShopTutorialButtonPressed()
	{
		Hide();
		Singleton<InLevel_UIEventHandler>.Instance.ShowUberShop();
		GGAnalyticsHelper.SendStoreFunnelEvent("shop", "storeOpen", null, -1L, "in_game");
	}

	private void Hide()
	{
		Component_NGUI_UITransition component_NGUI_UITransition = GetComponent<Component_NGUI_UITransition>();
		if (component_NGUI_UITransition != null)
		{
			component_NGUI_UITransition.Hide();
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
