/*
 * Manages the premium gem shop menu through static state shared by every caller. TriggerMenu
 * checks that billing is ready and, on first use, resolves the menu object, its transition and its
 * grid from the world map or level UI. It then builds, rebuilds or refreshes the list of pack
 * items before showing the menu. Payers get a list sorted by subscription and price. Non-payers
 * keep definition order until they become payers, which triggers one rebuild. Opening from the
 * level shop closes that shop, and HideMenu reopens it.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_PremiumCurrencyMenu : MonoBehaviour
{
    public UISprite Sprite_Background;
    public UISprite Sprite_Backdrop;

    /// <summary>
    /// Static list of pack widgets created under s_grid. TriggerMenu treats an empty list as the
    /// sign that the items must be built.
    /// </summary>
    public static List<Component_NGUI_PremiumMenuScrollItem> NGUI_MenuItems = new List<Component_NGUI_PremiumMenuScrollItem>();
    public static GameObject s_menu = null;
    public static Component_NGUI_UITransition s_menuTransitionScript = null;
    public static UIGrid s_grid = null;
    public static UISprite s_spriteBackground = null;
    /// <summary>
    /// Records whether the current list was built in payer order. TriggerMenu compares it with the
    /// player's payer status to decide whether to rebuild.
    /// </summary>
    private static bool payerOrdered = false;
    private static bool isRevealedViaShop = false;

    /// <summary>
    /// Only the item list is reset, so the next TriggerMenu builds fresh items. An empty list is
    /// left as it is.
    /// </summary>
    public static void SceneChangeCleanup()
    {
        if (NGUI_MenuItems.Count > 0)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_PremiumMenuScrollItem>();
        }
    }

    public static void TriggerMenu(bool isRevealedFromShop = false)
    {
        // Computed before the billing check, so HideMenu later knows whether to reopen the level
        // shop. It counts as coming from the shop if the in-level shop is visible or the caller
        // says so.
        isRevealedViaShop = (!Game.InWorld && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy) || isRevealedFromShop;
        if (!Billing.Ready)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Body), PopupAdditionMode.STACK);
            return;
        }

        // Cached menu references are resolved only once. Each failure shows an error and returns
        // without opening the menu.
        if (s_menu == null)
        {
            s_menu = Game.InWorld ? Singleton<WorldMap_UIEventHandler>.Instance.PremiumMenu_Menu : Singleton<InLevel_UIEventHandler>.Instance.PremiumMenu_Menu;

            if (s_menu == null)
            {
                GuiManager.ErrorMessage("Had a problem instantiating the Dragon Gem menu.");
                return;
            }

            s_menuTransitionScript = s_menu.GetComponent<Component_NGUI_UITransition>();

            UIGrid[] ui_grids = s_menu.GetComponentsInChildren<UIGrid>(true);
            if (ui_grids.Length == 0)
            {
                GuiManager.ErrorMessage("Had a problem grabbing the UI grid from the Premium menu.");
                return;
            }
            s_grid = ui_grids[0];

            if (s_menuTransitionScript == null || s_grid == null)
            {
                GuiManager.ErrorMessage("Could not find the UI Transition component on the Premium menu.");
                return;
            }
        }

        if (NGUI_MenuItems.Count == 0)
        {
            AddAllMenuItems();
        }
        else
        {
            // A player counts as a payer after any gem purchase or any purchase at all.
            bool isPayer = (InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0);
            if (!payerOrdered && isPayer)
            {
                DestroyAllMenuItems();
                AddAllMenuItems();
            }
            else
            {
                UpdateMenuItemState();
            }
        }

        s_menuTransitionScript.Show();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu);

        //Hide We Wants Uber shop when open this dialog
        if(!Game.InWorld && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy)
        {
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
        }        
    }

    public static void HideMenu()
    {
        s_menuTransitionScript.Hide();
        
        //Go Back We Wants Uber If Open From Ubershop
        if(isRevealedViaShop)
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.Show();
    }

    public void HideMenuViaCloseButton()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "107");
        HideMenu();
        Debug.Log("Close Premium");
    }

    /// <summary>
    /// Copies every pack definition and sorts the copy for payers. It then adds one prefab item per
    /// currency pack under the grid. A one-time pack that was already bought is skipped, and so is
    /// a subscription while a DailyPass instance exists.
    /// </summary>
    private static void AddAllMenuItems()
    {
        // Sort all the products based upon the user being a payer or not
        bool isPayer = (InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0);
        PremiumCurrencyPackDefinition[] all_product_array = new PremiumCurrencyPackDefinition[PremiumCurrencyPackDefinition.Definitions.Count];
        PremiumCurrencyPackDefinition.Definitions.CopyTo(all_product_array);

        List<PremiumCurrencyPackDefinition> chosen_order_of_products = new List<PremiumCurrencyPackDefinition>(all_product_array);

        if (isPayer)
        {
            chosen_order_of_products.Sort(Comparer_SortHighToLow);
            payerOrdered = true;
        }

        for (int product_index = 0; product_index < chosen_order_of_products.Count; ++product_index)
        {
            if (ShopSaveManager.HardCoinEverPurchased(chosen_order_of_products[product_index]) && chosen_order_of_products[product_index].LimitToOne) continue;

            if (chosen_order_of_products[product_index].IsCurrencyPack)
            {
                if (chosen_order_of_products[product_index].IsSubscription && DailyPass.Instance != null) continue;

                GameObject new_gameobject = NGUITools.AddChild(s_grid.gameObject, PrefabDB.GetPrefab("NGUI_PremiumMenu_Scroll_Item"));
                Component_NGUI_PremiumMenuScrollItem new_pack = new_gameobject.GetComponent<Component_NGUI_PremiumMenuScrollItem>();
                new_pack.SetInfo(chosen_order_of_products[product_index]);
                NGUI_MenuItems.Add(new_pack);
            }
        }
    }

    /// <summary>
    /// Sorts subscriptions ahead of other packs, then by cost from highest to lowest. At equal
    /// cost, a LimitToOne first argument goes after the other. For example, costs 9.99 and 4.99
    /// return -1, so 9.99 comes first.
    /// </summary>
    private static int Comparer_SortHighToLow(PremiumCurrencyPackDefinition pack1, PremiumCurrencyPackDefinition pack2)
    {
        if (pack1.IsSubscription && !pack2.IsSubscription) return -1;
        if (!pack1.IsSubscription && pack2.IsSubscription) return 1;

        if (pack1.Cost == pack2.Cost)
        {
            if (pack1.LimitToOne)
                return 1;
            return -1;
        }
        return pack1.Cost > pack2.Cost ? -1 : 1;
    }

    private static void UpdateMenuItemState()
    {
        foreach (Component_NGUI_PremiumMenuScrollItem item in NGUI_MenuItems)
        {
            item.UpdateAfterMenuReopened();
        }
    }

    /// <summary>
    /// Destroys the widgets from the end of the list, then clears it. The grid is re-enabled before
    /// AddAllMenuItems fills it again.
    /// </summary>
    private static void DestroyAllMenuItems()
    {
        for (int item_index = NGUI_MenuItems.Count - 1; item_index >= 0; --item_index)
        {
            Object.Destroy(NGUI_MenuItems[item_index].gameObject);
        }
        NGUI_MenuItems.Clear();
        s_grid.enabled = true;
    }
}
