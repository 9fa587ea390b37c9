/*
 * Runs a tabbed shop panel. Each tab button calls OnTabClicked with its array index, which
 * deselects the remembered tab and opens the chosen one through SetTabActive. SetTabActive hides
 * the chest, build and timed sub-menus before opening the one that tab maps to. Whether a tab can
 * be opened, and which pip and new-item badges it shows, come from static state on those sub-menu
 * classes, read through GetIsActiveAtIndex and its sibling lookups. Show opens the panel,
 * refreshes the badges and reselects the remembered tab; CloseShopClicked saves and hides
 * everything. A countdown label is rewritten every frame.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_UberShop : MonoBehaviour {

    public UILabel KalaCountdownText;
	public Component_NGUI_UberShop_Tab[] TabButtons;
    public GameObject lockIcon;

    /// <summary>
    /// Static, so the last chosen tab survives closing and reopening the shop and is shared by
    /// every instance; it only ever holds an ordinary tab, because OnTabClicked never stores the
    /// two custom tabs.
    /// </summary>
    private static int currentTabIndex = 0;
	/// <summary>
	/// Set by OnTabClicked and cleared by the next Update, so it stays true only until the
	/// following frame.
	/// </summary>
	bool isTabButtonJustClicked;

	// Use this for initialization
	public void Awake()
	{
		// Each button's array index is bound as its click argument and is compared against
		// ShopTabIndex values everywhere else, so TabButtons must be ordered to match that enum;
		// every tab also starts deselected.
		for(int i = 0; i < TabButtons.Length; ++i)
		{
			var uiButton = TabButtons[i].GetComponent<UIButton>();
			var onClick = new EventDelegate(this, "OnTabClicked");
			onClick.parameters[0].value = i;
			// Set replaces any click delegates wired in the scene rather than adding to them.
			EventDelegate.Set(uiButton.onClick, onClick);

			SetTabActive(i, false);
		}

        // Routes the back button to the same close path as the close button, so it also saves and
        // hides the sub-menus.
        var closeWithBackButton = GetComponent<Component_NGUI_CloseWithBackButton>();
        if(closeWithBackButton != null)
        {
            closeWithBackButton.HideCallback = CloseShopClicked;
        }
	}

    private void OnDestroy()
    {
        // Clears the callback so the back-button component keeps no reference to this shop once it
        // is destroyed.
        var closeWithBackButton = GetComponent<Component_NGUI_CloseWithBackButton>();
        if (closeWithBackButton != null)
        {
            closeWithBackButton.HideCallback = null;
        }
    }

    private void Update()
    {
        //Handle text
        KalaCountdownText.text = FormatTime(Game.Instance.DailyQuestManager.GetTimeRemaining());
        if (isTabButtonJustClicked)
        {
            isTabButtonJustClicked = false;
        }
    }

    /// <summary>
    /// TotalHours is fractional, so any positive span takes the first branch, and Hours leaves out
    /// whole days: 90 seconds gives "0h 1m 30s" and 26 hours gives "2h 0m 0s". Only a zero or
    /// negative span reaches the later branches, and both of those end in the seconds-only format.
    /// </summary>
    private string FormatTime(TimeSpan timeSpan)
    {
        if (timeSpan.TotalHours > 0)
        {
            return string.Format("{0}h {1}m {2}s", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        if (timeSpan.TotalMinutes > 0)
        {
            return string.Format("{0}m {1}s", timeSpan.Minutes, timeSpan.Seconds);
        }

        return string.Format("{0}s", timeSpan.Seconds);
    }


    /// <summary>
    /// Greys out every inactive tab; pip and new-item badges are updated only on active tabs that
    /// carry a shop button, so an inactive tab keeps whatever badges it last had.
    /// </summary>
    public void RefreshAllPips()
    {
        for (int i = 0; i < TabButtons.Length; i++)
        {
            TabButtons[i].SetIsDisabled(GetIsActiveAtIndex(i) == false);

            var shopButton = TabButtons[i].GetComponent<Component_NGUI_ShopButton>();
            if (shopButton != null)
            {
                if (GetIsActiveAtIndex(i))
                {
                    shopButton.SetPipStatus(GetPipCountAtIndex(i));
                    shopButton.SetNewItemStatus(GetNewItemCountAtIndex(i) > 0);
                }
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        RefreshAllPips();

        // Reselects the remembered tab if it is still usable, otherwise the first usable tab in
        // array order; if no tab is usable, nothing is selected. No tab is deselected here.
        if (GetIsActiveAtIndex(currentTabIndex))
        {
            SetTabActive(currentTabIndex, true);
        }
        else
        {
            for (int i = 0; i < TabButtons.Length; ++i)
            {
                if (GetIsActiveAtIndex(i))
                {
                    SetTabActive(i, true);
                    break;
                }
            }
        }

        // The lock icon shows while purchases are not allowed.
        lockIcon.SetActive(!Game.CanMakePurchase());
    }

    public void ShowBuildTab()
    {
        // Goes through OnTabClicked, so it does nothing when Build is already the remembered tab
        // or is inactive.
        OnTabClicked((int)ShopTabIndex.BUILD);
    }

    /// <summary>
    /// Reads the badge count from the sub-menu class that owns the tab; inactive tabs and the two
    /// custom tabs give 0.
    /// </summary>
    int GetPipCountAtIndex(int index)
    {
        if (GetIsActiveAtIndex(index) == false)
            return 0;

        if (index == (int)ShopTabIndex.SMART)
        {
            return Component_NGUI_TimedShopMenu.TimedShopCount;
        }
        if (index == (int)ShopTabIndex.CHEST)
        {
            return Component_NGUI_ShopMenu.ShopCount;
        }
        if (index == (int)ShopTabIndex.EGG)
        {
            return Component_NGUI_ShopMenu.EggShopCount;
        }
        if (index == (int)ShopTabIndex.BUILD)
        {
            return Component_NGUI_BuildMenu.BuildShopCount;
        }
        return 0;
    }

	/// <summary>
	/// Same mapping as GetPipCountAtIndex, but for new or ready-to-unlock items; RefreshAllPips
	/// only checks whether the result is above zero.
	/// </summary>
	int GetNewItemCountAtIndex(int index)
	{
		if(GetIsActiveAtIndex(index) == false)
			return 0;

        if (index == (int)ShopTabIndex.SMART)
        {
            return Component_NGUI_TimedShopMenu.TimedShopNewItemCount;
        }
        if (index == (int)ShopTabIndex.CHEST)
		{
			return Component_NGUI_ShopMenu.ShopReadyToUnlockCount;
		}
		if(index == (int)ShopTabIndex.EGG)
		{
			return Component_NGUI_ShopMenu.EggShopReadyToUnlockCount;
		}
		if(index == (int)ShopTabIndex.BUILD)
		{
			return Component_NGUI_BuildMenu.BuildShopUnlockCount;
		}
		return 0;
	}

	/// <summary>
	/// The two custom tabs are always usable; an index that matches no ShopTabIndex case is not.
	/// </summary>
	bool GetIsActiveAtIndex(int index)
	{
        if (index == (int)ShopTabIndex.SMART)
        {
            //Default logic, subsystem can fail if shop items are not available.
            return Game.InAHomeArea && Component_NGUI_TimedShopMenu.smartTimedShopIds.Count > 0 && Game.Instance.DailyQuestManager.IsEnabled();
        }
        if (index == (int)ShopTabIndex.CHEST)
		{
			return Component_NGUI_ShopMenu.IsShopActive;
		}
		if(index == (int)ShopTabIndex.EGG)
		{
			return Component_NGUI_ShopMenu.IsEggShopActive;
		}
		if(index == (int)ShopTabIndex.BUILD)
		{
			return Component_NGUI_BuildMenu.IsBuildShopActive;
		}
        if (index == (int)ShopTabIndex.CUSTOM_JOY)
        {
            return true;
        }
        if (index == (int)ShopTabIndex.CUSTOM_KALA)
        {
            return true;
        }
        return false;
	}

	void OnTabClicked(int tabIndex)
	{
		isTabButtonJustClicked = true;

		// Clicking the remembered tab or an inactive one changes nothing.
		if(tabIndex == currentTabIndex 
			|| GetIsActiveAtIndex(tabIndex) == false)
		{
			return;
		}

		if(currentTabIndex >= 0)
		{
			SetTabActive(currentTabIndex, false);
		}

		SetTabActive(tabIndex, true);

        // Custom tabs open separate menus and are not remembered, so the next Show returns to the
        // last ordinary tab.
        if(tabIndex != (int)ShopTabIndex.CUSTOM_JOY && tabIndex != (int)ShopTabIndex.CUSTOM_KALA)
        {
            currentTabIndex = tabIndex;
        }
	}

    void SetTabActive(int index, bool isActive)
    {
        // Custom tabs can only be deselected here; they are never drawn as selected.
        if ((index != (int)ShopTabIndex.CUSTOM_JOY && index != (int)ShopTabIndex.CUSTOM_KALA) || !isActive)
            TabButtons[index].SetSelected(isActive);

        if (isActive)
	    {
            // On the premium currency tab, a blocked purchase mode or unready billing shows a
            // popup and returns before any sub-menu is hidden, so the previous content stays in
            // place.
            if (index == (int)ShopTabIndex.CUSTOM_JOY)
            {
                if (!Game.CanMakePurchase())
                {
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body), PopupAdditionMode.STACK);
                    return;
                }
                else if (!Billing.Ready)
                {
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Body), PopupAdditionMode.STACK);
                    return;
                }
            }

            // All three sub-menus are hidden first so that only the one chosen below is open.
            Component_NGUI_ShopMenu.Hide();
            Component_NGUI_BuildMenu.HideBuildMenu();
            Component_NGUI_TimedShopMenu.HideTimedShopMenu();

		    switch (index)
		    {
			    case (int)ShopTabIndex.CHEST:
				    Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.ChestShop);
				    break;
			    case (int)ShopTabIndex.EGG:
				    Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.EggShop);					
				    break;
			    case (int)ShopTabIndex.BUILD:
				    Component_NGUI_BuildMenu.BuildMenuButtonPressed();
				    break;
                case (int)ShopTabIndex.SMART:
                    Component_NGUI_TimedShopMenu.MenuButtonPressed();
                    // The seen flag is written before UpdateShopPips runs, so that refresh already
                    // sees the timed items as seen.
                    LorraVex.GetDB().SetBool("have_new_timed_shop_items_been_seen", true, true);
                    Currencies.UpdateShopPips();
                    break;
                case (int)ShopTabIndex.CUSTOM_JOY:
                    Component_NGUI_PremiumCurrencyMenu.TriggerMenu(true);
                    GGAnalyticsHelper.SendUIEvent("PremiumCurrencyMenu", "Purchase");
                    GGAnalyticsHelper.SendStoreFunnelIAPEvent(
                        "iap",
                        "storeOpen",
                        null,
                        "camp"
                    );
                    break;
                case (int)ShopTabIndex.CUSTOM_KALA:
                    Component_NGUI_CRMOfferMenu.TriggerMenu(true);
                    break;
		    }
	    }
    }

    public void CloseShopClicked()
    {
        // Tells the Android layer the player left the shop, then saves the camp only when in a
        // home area.
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", ((int)JavaMethodIndex.Gameplay_leave_shop).ToString());

        if (Game.InAHomeArea)
        {
            GGSaveLoad.SaveCamp(Game.Instance.CurrentLevel);
        }

        gameObject.SetActive(false);

        Component_NGUI_ShopMenu.Hide();
        Component_NGUI_BuildMenu.HideBuildMenu();
        Component_NGUI_TimedShopMenu.HideTimedShopMenu();
    }
}
