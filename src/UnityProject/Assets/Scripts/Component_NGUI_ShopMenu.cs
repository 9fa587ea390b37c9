using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chest and egg shop menus: the items the current level's shop tags offer, their counts for the shop button's pips.
/// </summary>
public class Component_NGUI_ShopMenu
{
	public static Dictionary<string, List<ShopMenu_ItemDefinition>> MenuItemDefinitionsPerTag = new Dictionary<string, List<ShopMenu_ItemDefinition>>();

	public static List<Component_NGUI_ShopMenu_Scroll_Item> NGUI_MenuItems = new List<Component_NGUI_ShopMenu_Scroll_Item>();

	public static ShopButtonID s_mostRecentShopButton = ShopButtonID.ChestShop;

	public static int ShopCount = 0;
	public static int EggShopCount = 0;
	public static int ShopReadyToUnlockCount = 0;
	public static int EggShopReadyToUnlockCount = 0;

	// Whether the current level's shop tags give this shop anything to offer (the uber shop's tab is open to it).
	public static bool IsShopActive
	{
		get { return GetItemsForShop(ShopButtonID.ChestShop).Count > 0; }
	}

	public static bool IsEggShopActive
	{
		get { return GetItemsForShop(ShopButtonID.EggShop).Count > 0; }
	}

	public static void SceneChangeCleanup()
	{
		NGUI_MenuItems.Clear();
	}

	public static void ClearGrid()
	{
		foreach (Component_NGUI_ShopMenu_Scroll_Item item in NGUI_MenuItems)
		{
			if (item != null)
			{
				Object.Destroy(item.gameObject);
			}
		}
		NGUI_MenuItems.Clear();
	}

	public static void ShopMenuButtonPressed(ShopButtonID shopButton)
	{
		s_mostRecentShopButton = shopButton;

		ClearGrid();
		UIGrid menu_Grid = shopButton == ShopButtonID.EggShop ? InLevel_UIEventHandler.Instance.EggMenu_Grid : InLevel_UIEventHandler.Instance.ShopMenu_Grid;
		foreach (ShopMenu_ItemDefinition def in GetItemsForShop(shopButton))
		{
			GameObject new_itemObj = NGUITools.AddChild(menu_Grid.gameObject, PrefabDB.GetPrefab("NGUI_ShopMenu_Scroll_Item"));
			Component_NGUI_ShopMenu_Scroll_Item item = new_itemObj.GetComponent<Component_NGUI_ShopMenu_Scroll_Item>();
			item.SetInfo(def, shopButton);
			NGUI_MenuItems.Add(item);
		}
		menu_Grid.enabled = true;

		GetContainer(shopButton).GetComponent<Component_NGUI_UITransition>().Show();
	}

	public static void Hide()
	{
		foreach (ShopButtonID shopButton in new[] { ShopButtonID.ChestShop, ShopButtonID.EggShop })
		{
			GameObject menu_Container = GetContainer(shopButton);
			if (menu_Container.activeSelf)
			{
				menu_Container.GetComponent<Component_NGUI_UITransition>().Hide();
			}
		}
	}

	public static void RefreshCurrentlyShowingMenuItems()
	{
		foreach (Component_NGUI_ShopMenu_Scroll_Item item in NGUI_MenuItems)
		{
			item.UpdateInfo();
		}
		RefreshShopCountButtonAndPips();
	}

	// Counts what the player can buy now and what waits to be unlocked, in each shop.
	public static void RefreshShopCountButtonAndPips()
	{
		if (!Game.InAHomeArea)
		{
			return;
		}

		CountItems(ShopButtonID.ChestShop, out ShopCount, out ShopReadyToUnlockCount);
		CountItems(ShopButtonID.EggShop, out EggShopCount, out EggShopReadyToUnlockCount);

		InLevel_UIEventHandler.Instance.RefreshUberShop();
	}

	private static void CountItems(ShopButtonID shopButton, out int buyable, out int readyToUnlock)
	{
		buyable = 0;
		readyToUnlock = 0;
		foreach (ShopMenu_ItemDefinition def in GetItemsForShop(shopButton))
		{
			if (def.ReadyToUnlock)
			{
				readyToUnlock++;
			}
			else if (def.Unlocked && Currencies.CanAfford(def.CurrencyType, def.GetCurrentCost()))
			{
				buyable++;
			}
		}
	}

	private static GameObject GetContainer(ShopButtonID shopButton)
	{
		return shopButton == ShopButtonID.EggShop ? InLevel_UIEventHandler.Instance.EggMenu_Container.gameObject : InLevel_UIEventHandler.Instance.ShopMenu_Container.gameObject;
	}

	// The items of the current level's shop tags that this shop shows, in their catalog order.
	private static List<ShopMenu_ItemDefinition> GetItemsForShop(ShopButtonID shopButton)
	{
		List<ShopMenu_ItemDefinition> items = new List<ShopMenu_ItemDefinition>();
		List<string> shopTags = Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.Data.ShopTags : null;
		if (shopTags == null)
		{
			return items;
		}

		foreach (string tag in shopTags)
		{
			if (!MenuItemDefinitionsPerTag.ContainsKey(tag))
			{
				continue;
			}
			foreach (ShopMenu_ItemDefinition def in MenuItemDefinitionsPerTag[tag])
			{
				bool inThisShop = shopButton == ShopButtonID.EggShop ? def.ShowInShopMenu_Eggs : def.ShowInShopMenu_Chest;
				if (inThisShop && def.CanShowInShop() && !items.Contains(def))
				{
					items.Add(def);
				}
			}
		}
		items.Sort((a, b) => a.order.CompareTo(b.order));
		return items;
	}
}
