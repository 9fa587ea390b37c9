/*
 * Lists every item in one discovery chain as scroll entries and centres on the chosen item; it
 * also records newly discovered items. TryItemDiscovered marks a chain item as just discovered
 * during play, shows floating text and plays a sound, and adds it to the static NewDiscoveryList.
 * Opening builds one grid entry per chain slot. Update then repositions the grid on one frame and
 * centres on the item on a later frame. Closing by button, outside tap or back button clears the
 * entries.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class Menu_ItemsDiscovered : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
	/// <summary>
	/// Entries are kept in chain order, so index i holds chain slot i.
	/// </summary>
	private List<ScrollItem_ItemDiscovered> GridChildren = new List<ScrollItem_ItemDiscovered>();

	public static List<MatchObjectDefinition> NewDiscoveryList = new List<MatchObjectDefinition>();

	public Component_NGUI_UITransition m_transitioner;

	public UILabel m_labelChain;

	public UIGrid m_grid;

	public UICenterOnChild m_centerOnChild;

	public GameObject m_headerDiscovery;

	public GameObject m_headerChainInfo;

	private bool m_needsLayoutRefresh;

	private MatchObjectDefinition m_itemToFocusOnDuringRefresh;

	/// <summary>
	/// Items without a chain are logged and left out of the list.
	/// </summary>
	public static void AddToNewDiscoveryList(MatchObjectDefinition def)
	{
		if (!def.HasChain)
		{
			Debug.LogError("Tried to add item to discovery list without a chain: prefab=" + def.PrefabName);
		}
		else
		{
			NewDiscoveryList.Add(def);
		}
	}

	private void Awake()
	{
		Component_NGUI_CloseWithExternalTap component = GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (component != null)
		{
			// Both close paths run ClearAllItems, so entries are torn down however the menu is
			// dismissed; OnDestroy removes these hooks.
			component.Event_ToCallWhenHideIsActivated = ClearAllItems;
		}
		Component_NGUI_CloseWithBackButton component2 = GetComponent<Component_NGUI_CloseWithBackButton>();
		if (component2 != null)
		{
			component2.HideCallback = ClearAllItems;
		}
	}

	private void OnDestroy()
	{
		Component_NGUI_CloseWithExternalTap component = GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (component != null)
		{
			component.Event_ToCallWhenHideIsActivated = null;
		}
		Component_NGUI_CloseWithBackButton component2 = GetComponent<Component_NGUI_CloseWithBackButton>();
		if (component2 != null)
		{
			component2.HideCallback = null;
		}
	}

	private void Update()
	{
		// Focusing waits until a frame after the reposition, so centring uses the laid-out
		// positions.
		if (m_needsLayoutRefresh)
		{
			m_needsLayoutRefresh = false;
			m_grid.Reposition();
		}
		else if (m_itemToFocusOnDuringRefresh != null)
		{
			FocusScrollViewOnItem(m_itemToFocusOnDuringRefresh);
			m_itemToFocusOnDuringRefresh = null;
		}
	}

	public static void TryItemDiscovered(DrawnObject obj)
	{
		if (Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.State != LevelStateID.Playing)
		{
			return;
		}
		MatchObjectDefinition definition = obj.Definition;
		if (!definition.HasChain)
		{
			return;
		}
		// Only an item whose state is 0 or Undiscovered is announced; any other state returns, so
		// each item is reported once.
		if ((int)definition.m_discoveryState == 0 || definition.m_discoveryState == DiscoveryItemStateID.Undiscovered)
		{
			definition.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
		}
		else
		{
			return;
		}
		string text = ScriptLocalization.Script.Info_ObjectDiscovered;
		text = text.Replace("{0}", obj.Definition.Name);
		FloatingText.CreateInfoText(text, InfoTextColorID.Green, obj);
		Singleton<AudioManager>.Instance.PlayAtGui(Singleton<AudioManager>.Instance.SFX_JustDiscoveredItem, Singleton<InLevel_UIEventHandler>.Instance.DiscoveryHudButton.gameObject);
		AddToNewDiscoveryList(definition);
		Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
	}

	public void InitFromDefinition(ModalDialogDefinition def)
	{
		DiscoveryMenuDefinition discoveryMenuDefinition = def as DiscoveryMenuDefinition;
		if (discoveryMenuDefinition == null)
		{
			return;
		}
		m_headerChainInfo.SetActive(discoveryMenuDefinition.Type == DiscoveryMenuTypeID.ChainInfo);
		m_headerDiscovery.SetActive(discoveryMenuDefinition.Type == DiscoveryMenuTypeID.Discovery);
		m_labelChain.text = discoveryMenuDefinition.Definition.ChainName;
		AddAllItems(discoveryMenuDefinition.Definition);
		m_transitioner.Show();
	}

	public void CloseAndClear()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "120");
		ClearAllItems();
		m_transitioner.Hide();
	}

	private void ClearAllItems()
	{
		m_grid.enabled = true;
		foreach (ScrollItem_ItemDiscovered child in GridChildren)
		{
			// Unity destroys objects at the end of the frame, so unparenting first removes the
			// entry from the grid before the flagged Reposition runs.
			child.gameObject.transform.parent = null;
			if (child.m_drawnIcon_main != null && child.m_drawnIcon_main.DrawnObj != null)
			{
				child.m_drawnIcon_main.DrawnObj.DestroyDrawnObject_UI_Icon();
			}
			NGUITools.Destroy(child.gameObject);
		}
		GridChildren.Clear();
		m_needsLayoutRefresh = true;
	}

	private void AddAllItems(MatchObjectDefinition discoveredItem)
	{
		m_grid.enabled = true;
		DiscoveryChain discoveryChain = DiscoveryChain.DiscoveryChains[discoveredItem.EnglishChainName];
		for (int i = 0; i < discoveryChain.ChainSize; i++)
		{
			// Marks the final slot, e.g. i = 4 in a chain of 5.
			bool isLast = i == discoveryChain.ChainSize - 1;
			if (discoveryChain.Chain[i] == null)
			{
				GuiManager.ErrorMessage("Encountered a null instance in a DiscoveryChain where we expected to find an item. Chain: " + discoveredItem.EnglishChainName + " thinks it has " + discoveryChain.ChainSize + " items, but a null item was found at chain.Chain[i] where i=" + i);
				// A null slot aborts the build, leaving the entries added so far in place.
				return;
			}
			GameObject gameObject = NGUITools.AddChild(m_grid.gameObject, PrefabDB.GetPrefab("NGUI_ItemDiscovered_Scroll_Item"));
			ScrollItem_ItemDiscovered component = gameObject.GetComponent<ScrollItem_ItemDiscovered>();
			component.SetInfo(discoveryChain.Chain[i], isLast);
			GridChildren.Add(component);
		}
		m_itemToFocusOnDuringRefresh = discoveredItem;
		m_needsLayoutRefresh = true;
	}

	private void FocusScrollViewOnItem(MatchObjectDefinition focusOn)
	{
		// ChainPosition counts from 1, so position 3 centres on GridChildren[2]. The centring
		// component is then disabled.
		m_centerOnChild.CenterOn(GridChildren[focusOn.ChainPosition - 1].transform);
		m_centerOnChild.enabled = false;
	}
}
