/*
 * A reward disc in a live-event display: it passes clicks to whatever clickCallback holds, toggles
 * its tick and highlight objects, and draws its reward as a shadowless icon after an asynchronous
 * prefab lookup.
 */
using UnityEngine;
using System;

public class Component_NGUI_LiveEvent_RewardDisc : MonoBehaviour
{
	public int tier;
	public Component_NGUI_DrawnObjectIcon rewardIcon;
	public GameObject tickImage;
	public GameObject highlight;

	public Action<Component_NGUI_LiveEvent_RewardDisc> clickCallback;

	public void OnClick()
	{
		if (clickCallback!=null)
		{
			clickCallback(this);
		}
	}

	public void SetRewardIcon(string rewardId)
	{
		// The icon is drawn and enabled only when the lookup returns a prefab and rewardIcon is
		// assigned; otherwise the icon component is left untouched.
		PrefabDB.GetPrefabAsync<GameObject> (rewardId, (p) => {
			if (p != null && rewardIcon != null) {
				DrawnObject iconObj = DrawnObject.CreateIcon_ForNGUI (rewardId, rewardIcon,false,true, RenderQueueModifierID.BACK, true, SortOrderTransferTypeID.CollapseToZ);				
				Globals.RemoveShadows (iconObj);
				rewardIcon.enabled = true;
			}
		});
	}

	public void ShowCompleted()
	{
		tickImage.gameObject.SetActive (true);
	}

	public void ShowUncompleted()
	{
		tickImage.gameObject.SetActive (false);
	}

	public void Highlight()
	{
		highlight.SetActive (true);
	}

	public void RemoveHighlight()
	{
		highlight.SetActive (false);
	}


}
