/*
 * Shows the current level's win goal: an icon of the goal object, the amount needed and the
 * object's name. The content is built only on the first Show, and later calls just replay the
 * transition. A level without a win condition deactivates the panel and logs an error instead.
 */
using UnityEngine;

public class Component_ToWinPanel : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon m_drawnIcon_winObject = null;
	public UILabel m_label_count = null;
	public UILabel m_label_objectName = null;
	public Component_NGUI_UITransition m_transitioner;

	private bool m_initialized = false;

	public void Show()
	{
        BouncingArrow.Disable(HelpArrowTypeID.LevelWinGoal);

		TryInit();
		m_transitioner.Show();
	}

	public void Hide()
	{
		m_transitioner.HideWithParams(fireHiddenEventToo:true);
	}

	private void TryInit()
	{
		if(m_initialized)
		{
			return;
		}

		// Set before the checks, so a level without a win condition reports its error only once.
		m_initialized = true;

		if(Game.Instance.CurrentLevel.Data.HasWinCondition == false)
		{
			gameObject.SetActive(false);
			GuiManager.ErrorMessage("To Win info panel trying to show, but this level has no win objective.");
			return;
		}

		DrawnObject drawnObject = DrawnObject.CreateIcon_ForNGUI(
			prefabName: Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName,
			NGUI_Container: m_drawnIcon_winObject,
			anchorToBottomOfBounds: false,
			removeParticleSystems: true,
			renderQueueModifier: RenderQueueModifierID.FRONT,
			changeSortingLayer: true,
			sortOrderRemapType: SortOrderTransferTypeID.CollapseToZ
		);

		if(drawnObject.IsABeing)
		{
			// Mirrors beings by negating a positive x scale; a scale that is already negative is
			// left alone.
			if(drawnObject.transform.localScale.x > 0)
			{
				drawnObject.transform.localScale = new Vector3(-1f * drawnObject.transform.localScale.x,
				                                               drawnObject.transform.localScale.y,
				                                               drawnObject.transform.localScale.z);
			}
		}

		m_label_count.text = Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabAmount.ToString();
		m_label_objectName.text = MatchObjectDefinition.Definitions[Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName].Name;
	}
}
