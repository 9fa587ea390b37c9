using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build shop: the buildable items of the catalog (BuildMenu_ItemDefinition loads them), the ones this area offers,
/// and their counts for the shop button's pips (what the player can build now, what waits to be unlocked).
/// </summary>
public static class Component_NGUI_BuildMenu
{
    public static List<BuildMenu_ItemDefinition> MenuItemDefinitions = new List<BuildMenu_ItemDefinition>();

    public static List<Component_NGUI_BuildMenu_Scroll_Item> NGUI_MenuItems = new List<Component_NGUI_BuildMenu_Scroll_Item>();

    public static int BuildShopCount = 0;
    public static int BuildShopUnlockCount = 0;

    // Whether this area offers anything to build (the uber shop's tab is open to it).
    public static bool IsBuildShopActive
    {
        get { return GetItemsForArea().Count > 0; }
    }

    public static void SceneChangeCleanup()
    {
        BuildShopCount = 0;
        BuildShopUnlockCount = 0;
        NGUI_MenuItems.Clear();
    }

    public static void BuildMenuButtonPressed()
    {
        RefreshBuildCountButtonAndPips();
        foreach (Component_NGUI_BuildMenu_Scroll_Item item in NGUI_MenuItems)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }
        NGUI_MenuItems.Clear();
        UIGrid grid = InLevel_UIEventHandler.Instance.BuildMenu_Grid;
        foreach (BuildMenu_ItemDefinition def in GetItemsForArea())
        {
            GameObject itemObj = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab(PrefabDB.kPrefabName_NGUI_BuildMenu_Scroll_Item));
            Component_NGUI_BuildMenu_Scroll_Item item = itemObj.GetComponent<Component_NGUI_BuildMenu_Scroll_Item>();
            item.SetInfo(def);
            NGUI_MenuItems.Add(item);
        }
        grid.enabled = true;
        InLevel_UIEventHandler.Instance.BuildMenu_Container.GetComponent<Component_NGUI_UITransition>().Show();
    }

    public static void HideBuildMenu()
    {
        GameObject container = InLevel_UIEventHandler.Instance.BuildMenu_Container.gameObject;
        if (container.activeSelf)
        {
            container.GetComponent<Component_NGUI_UITransition>().Hide();
        }
    }

    public static void RefreshCurrentlyShowingMenuItems()
    {
        foreach (Component_NGUI_BuildMenu_Scroll_Item item in NGUI_MenuItems)
        {
            item.UpdateInfo();
        }
        RefreshBuildCountButtonAndPips();
    }

    // Counts the area's build items the player can build now and those waiting to be unlocked.
    public static void RefreshBuildCountButtonAndPips()
    {
        if (!Game.InLevelOrHome)
        {
            return;
        }

        BuildShopCount = 0;
        BuildShopUnlockCount = 0;
        foreach (BuildMenu_ItemDefinition def in GetItemsForArea())
        {
            if (def.ReadyToUnlock)
            {
                BuildShopUnlockCount++;
            }
            else if (def.Unlocked && Currencies.CanAfford(def.CurrencyType, def.GetCurrentCost()))
            {
                BuildShopCount++;
            }
        }

        InLevel_UIEventHandler.Instance.RefreshUberShop();
    }

    // The items shown in the home's menu or in a level's, in their catalog order.
    private static List<BuildMenu_ItemDefinition> GetItemsForArea()
    {
        bool home = Game.InAHomeArea;
        List<BuildMenu_ItemDefinition> items = MenuItemDefinitions.FindAll(def => home ? def.ShowInHomeMenu : def.ShowInLevelMenu);
        items.Sort((a, b) => a.order.CompareTo(b.order));
        return items;
    }
}
