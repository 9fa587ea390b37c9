/*
 * Shows a list of CRM offers, one scroll row per active offer, and opens the offer popup directly
 * when exactly one offer exists. TriggerMenu finds the menu, its transition script and its grid on
 * first use and caches them in static fields. It then rebuilds the rows from the CRM offer service
 * and either shows the menu or hands off to ShowOnlyOffer. HideMenu destroys the rows and reopens
 * the in-level shop when the menu was reached from it. While a menu instance is enabled, a
 * coroutine polls every second and rebuilds the rows once any displayed offer leaves the service's
 * list.
 */
using BrataRen.MergeDragons;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Component_NGUI_CRMOfferMenu : MonoBehaviour
{
    /// <summary>
    /// Rows created by AddAllMenuItems. The static methods and the per-instance polling coroutine
    /// all read and empty this list, and each TriggerMenu call rebuilds it from scratch.
    /// </summary>
    public static List<Component_NGUI_CRMShopMenuScrollItem> NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();
    /// <summary>
    /// These are filled once, on the first TriggerMenu that finds the menu, and then reused.
    /// HideMenu and DestroyAllMenuItems dereference s_menuTransitionScript and s_grid, so those
    /// fields must be set before either method runs.
    /// </summary>
    public static GameObject s_menu = null;
    public static Component_NGUI_UITransition s_menuTransitionScript = null;
    public static UIGrid s_grid = null;
    public static UISprite s_spriteBackground = null;
    private Coroutine checkCoroutine = null;
    public UISprite Sprite_Background;
    public UISprite Sprite_Backdrop;
    // True when the user surfaced the offers via the shop menu gem offer
    private static bool isRevealedViaShop = false;
    /// <summary>
    /// Routes both close paths, an external tap and the back button, to HideMenuViaCloseButton.
    /// OnDestroy clears the same callbacks so that neither component keeps calling into a destroyed
    /// menu.
    /// </summary>
    void Awake()
    {
        Component_NGUI_CloseWithExternalTap script = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (script != null)
        {
            script.Event_ToCallWhenHideIsActivated = HideMenuViaCloseButton;
        }

        var BackButton = GetComponent<Component_NGUI_CloseWithBackButton>();
        if (BackButton != null)
        {
            BackButton.HideCallback = HideMenuViaCloseButton;
        }
    }

    void OnDestroy()
    {
        Component_NGUI_CloseWithExternalTap script = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (script != null)
        {
            script.Event_ToCallWhenHideIsActivated = null;
        }
        var BackButton = GetComponent<Component_NGUI_CloseWithBackButton>();
        if (BackButton != null)
        {
            BackButton.HideCallback = null;
        }
    }

    void OnEnable()
    {
        // Polling runs only while this object is enabled. OnDisable stops it and clears the handle
        // so that a later OnEnable starts a fresh coroutine.
        checkCoroutine = StartCoroutine(CheckActiveOffers());
    }

    void OnDisable()
    {
        if (checkCoroutine == null)
        {
            return;
        }
        StopCoroutine(checkCoroutine);
        checkCoroutine = null;
    }

    // This is only needed when scene changes (specifically when we go to level) we cleanup ngui gameobject references
    public static void SceneChangeCleanup()
    {
        // Only the references are dropped here and no row GameObjects are destroyed. Rows left
        // over from the previous scene are therefore never destroyed through this list.
        if (NGUI_MenuItems.Count > 0)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();
        }
    }

    public static void TriggerMenu(bool isRevealedFromShop = false)
    {
        // In a level with the uber shop open, the flag is forced to true whatever the argument
        // says, so that HideMenu reopens the shop. On the world map, the argument alone decides
        // the flag.
        isRevealedViaShop = !Game.InWorld && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy ? true : isRevealedFromShop;

        if (s_menu == null)
        {
            s_menu = Game.InWorld ? Singleton<WorldMap_UIEventHandler>.Instance.CRMOffer_Menu : Singleton<InLevel_UIEventHandler>.Instance.CRMOffer_Menu;
            if (s_menu == null)
            {
                GuiManager.ErrorMessage("Had a problem instantiating the Dragon Gem menu.");
                return;
            }
            s_menuTransitionScript = s_menu.GetComponent<Component_NGUI_UITransition>();
            UIGrid[] grids = s_menu.GetComponentsInChildren<UIGrid>(true);
            if (grids.Length > 0)
            {
                s_grid = grids[0];
            }
            else
            {
                GuiManager.ErrorMessage("Had a problem grabbing the UI grid from the Premium menu.");
                return;
            }

            if (s_menuTransitionScript == null || s_grid == null)
            {
                GuiManager.ErrorMessage("Could not find the UI Transition component on the Premium menu.");
                return;
            }
        }
        // Clears any rows from a previous opening before the list is rebuilt.
        DestroyAllMenuItems();
        var offersCount = AddAllMenuItems();
        // A count of exactly 1 skips the list and goes straight to that offer's popup. Any other
        // count shows the menu. If the shop is open, it is closed here, and HideMenu brings it
        // back later through isRevealedViaShop.
        if (offersCount != 1)
        {
            s_menuTransitionScript.Show();
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu, 1f);
            if (!Game.InWorld && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy)
            {
                Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
            }
        }
        else
        {
            ShowOnlyOffer();
        }
    }

    private static void ShowOnlyOffer()
    {
        // Hides the menu first so that only the popup remains visible.
        HideMenu();
        List<MDCRMOffer> activeOffers = LorraVex.GetCRMOfferService().GetOffers();
        // The service is queried again, so the popup appears only if the service still lists
        // exactly one offer. Otherwise this method returns with the menu already hidden.
        if (activeOffers.Count != 1)
            return;
        MDCRMOffer offer = activeOffers[0];
        // An offer that is no longer listed, or that is the pending purchase, gets no popup. This
        // is the same guard a row applies when it is tapped.
        if (!LorraVex.GetCRMOfferService().GetOffers().Contains(offer) || LorraVex.GetCRMOfferService().GetPendingPurchaseOffer() == offer)
        {
            return;
        }
        GGAnalyticsHelper.SendCRMOfferEvent("item_click", offer, null);
        LorraVex.GetCRMOfferService().ShowPopup(offer, false, true);
    }

    public static void HideMenu()
    {
        DestroyAllMenuItems();
        s_menuTransitionScript.Hide();
        // Returns the player to the shop the menu was opened from.
        if (isRevealedViaShop)
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.Show();
    }

    public void HideMenuViaCloseButton()
    {
        HideMenu();
    }

    private static int AddAllMenuItems()
    {
        List<MDCRMOffer> list = LorraVex.GetCRMOfferService().GetOffers();
        // With a single offer no rows are built. The count of 1 tells TriggerMenu to use
        // ShowOnlyOffer instead.
        if (list.Count == 1)
        {
            return list.Count;
        }
        foreach (MDCRMOffer offer in list)
        {
            // Instantiate and position the menu item
            GameObject itemObj = NGUITools.AddChild(s_grid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Shop_Menu_Scroll_Item"));
            Component_NGUI_CRMShopMenuScrollItem item = itemObj.GetComponent<Component_NGUI_CRMShopMenuScrollItem>();
            item.SetInfo(offer);
            NGUI_MenuItems.Add(item);
        }

        // With no offers the menu hides itself after the empty loop.
        if (list.Count == 0)
        {
            HideMenu();
        }

        return list.Count;
    }

    private static void DestroyAllMenuItems()
    {
        // Walks backwards and skips entries that are already null, because a row's GameObject may
        // have been destroyed outside this list.
        for (int index = NGUI_MenuItems.Count - 1; index >= 0; index--)
        {
            if (NGUI_MenuItems[index] != null)
            {
                Destroy(NGUI_MenuItems[index].gameObject);
            }
        }
        NGUI_MenuItems.Clear();

        // Toggle the UIGrid to force it to reposition the items
        s_grid.enabled = true;
    }

    private IEnumerator CheckActiveOffers()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // Once per second, the first displayed row whose offer is no longer in the service's
            // list triggers one full rebuild. The break is needed because the rebuild replaces
            // NGUI_MenuItems and so invalidates the current index.
            for (int i = NGUI_MenuItems.Count - 1; i >= 0; i--)
            {
                if (NGUI_MenuItems[i] != null)
                {
                    if (!LorraVex.GetCRMOfferService().GetOffers().Contains(NGUI_MenuItems[i].m_offer))
                    {
                        DestroyAllMenuItems();
                        AddAllMenuItems();
                        break;
                    }
                }
            }
        }
    }
}
