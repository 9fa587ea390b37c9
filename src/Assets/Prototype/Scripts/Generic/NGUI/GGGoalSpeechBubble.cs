/*
 * Draws the current level's completion prefab as an NGUI icon and shows the goal count as text.
 */
using UnityEngine;

public class GGGoalSpeechBubble : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon icon;
	public UILabel countLabel;
	
	
	public void SetInfo(string objPrefabName, int count)
	{
		DrawnObject.CreateIcon_ForNGUI(Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName, icon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
		this.countLabel.text = count.ToString();
	}
}
