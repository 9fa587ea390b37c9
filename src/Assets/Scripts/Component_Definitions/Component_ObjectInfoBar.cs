/*
 * Drives the info bar that describes the currently selected board object: its name, description,
 * action button, sell or trash button, dragon power and chain-info button. ShowFor fills the bar
 * from a selected object and stores it in m_activeInfoObject. ObjectDeselected or ClearInfo
 * empties the bar and drops that reference. The button handlers act on whatever object is stored
 * at the time. Whether the bar is open is kept in the shared Game.Instance.ShowingObjectInfoBar
 * flag, and the bar is animated through a transition that Start fetches, so Start must run before
 * any visibility update.
 */
using System;
using UnityEngine;
using BrataRen.MergeDragons.UI;
using I2.Loc;

public class Component_ObjectInfoBar : MonoBehaviour
{
    public UIWidget ObjectInfoPanel;
    public UILabel  ObjectName;
    public UILabel  ObjectDesc;
    public UIButton Button_Action;
    public UIButton Button_Info;
    public UIButton Button_AddToInventory;
    public UIButton Button_Sell;
    public UI2DSprite SellIcon;
    public UI2DSprite TrashIcon;
    public UILabel  Button_Action_Text;
    public UILabel  Button_Sell_Amount;
    public UILabel  Label_SellText;
    public GameObject DragonPowerContainer;
    public UILabel  Label_DragonPower;
    public GameObject ShowHideButton_LeftArrow;
    public GameObject ShowHideButton_RightArrow;
    public GameObject ChainInfoButton_ForDragons;
    public GameObject ChainInfoButton_ForNonDragons;

    /// <summary>
    /// Dimmed white (40% alpha) used for the name label while nothing is selected.
    /// </summary>
    public static Color Color_NothingSelected = new Color(1f, 1f, 1f, 0.4f);

    /// <summary>
    /// Object whose details are on display, or null when nothing is selected. Only ShowFor sets it
    /// and only ObjectDeselected clears it; the button handlers read it.
    /// </summary>
    private DrawnObject             m_activeInfoObject = null;
    private Component_NGUI_UITransition m_UITransition;

    void Start()
    {
        // The transition is looked up on the panel widget, not on this GameObject.
        // UpdateVisibilityOfInfoBarBasedOnCurrentState calls it directly, so it depends on this
        // lookup having found one.
        m_UITransition = ObjectInfoPanel.GetComponent<Component_NGUI_UITransition>();
        if (m_UITransition == null)
            GuiManager.ErrorMessage("Component_ObjectInfoBar expected to find a Component_NGUI_UITransition, but could not.");
    }

    public void ShowHideButtonPressed()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "117");
        // The flag is flipped before the refresh so the refresh below applies the new state.
        Game.Instance.ShowingObjectInfoBar = !Game.Instance.ShowingObjectInfoBar;
        UpdateVisibilityOfInfoBarBasedOnCurrentState(true);
        // The tip appears only when this press has just hidden the bar.
        if (!Game.Instance.ShowingObjectInfoBar)
        {
            TomeTip.ShowGameTip(GameTipTypeID.Tip_InfoBar);
        }
    }

    public void UpdateVisibilityOfInfoBarBasedOnCurrentState(bool playOpenCloseSound)
    {
        if (Game.Instance.ShowingObjectInfoBar)
            m_UITransition.Show(playOpenCloseSound);
        else
            m_UITransition.HideWithParams(playOpenCloseSound);
        // The two arrows mirror each other, so exactly one of them is active for either state.
        ShowHideButton_LeftArrow.SetActive(Game.Instance.ShowingObjectInfoBar);
        ShowHideButton_RightArrow.SetActive(!Game.Instance.ShowingObjectInfoBar);
    }

    public void TryTriggerObjectAction()
    {
        // The null checks come first so the later checks never touch a missing object.
        // VerifyValidPosition runs last because it reads the object's definition and position.
        if (m_activeInfoObject != null && m_activeInfoObject.gameObject != null && 
            m_activeInfoObject.IsInASelectableState() && 
            VerifyValidPosition())
        {
            m_activeInfoObject.TriggerTapBehavior();
        }
    }

    private bool VerifyValidPosition()
    {
        // Objects that need no cell placement pass at once, without any board lookup.
        if (!m_activeInfoObject.Definition.RequiresCellPlacement)
            return true;

        if (!Board.Instance.InBounds_WorldSpace(m_activeInfoObject.X, m_activeInfoObject.Y, true))
            return false;

        // The meta cell is centred on the object's world position; if any of its cells is dead,
        // the action is blocked.
        MetaCell metaCell = Board.Instance.GetMetaCell_CenteredOn(m_activeInfoObject.X, m_activeInfoObject.Y, m_activeInfoObject, false);

        if (metaCell.HasAnyDeadCells())
            return false;

        return true;
    }

    public void DragonPowerClicked()
    {
        if (m_activeInfoObject == null) return;
        if (!m_activeInfoObject.IsAMonster) return;

        // The popup title is the localized label, a colon and this value, for example a power of
        // 12 gives the label followed by ": 12".
        string power = m_activeInfoObject.AsMonster.MonsterDef.DragonPower.ToString();

        PopupManager.Show(
           ModalGeneric1ButtonDefinition.Presets.Simple1Button(
               ScriptLocalization.Script.DragonPower + ": " + power,
               ScriptLocalization.Script.Dialog_DragonPowerInfo_Body,
               ScriptLocalization.Script.Button_GotIt
           ),
           PopupAdditionMode.STACK
       );
    }


    //================ BUTTON ACTIONS ================//
    public void TrashSellButtonClicked()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "121");
        // The message above is sent before these checks, so it goes out even when nothing is
        // selected or the object can't be sold.
        if (m_activeInfoObject == null) return;
        if (!m_activeInfoObject.IsInASellableState(false)) return;

	m_activeInfoObject.TrySell(false, false);
    }

    public void ObjectChainInfoButtonClicked()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "118");
        // The chain button is normally hidden for objects without a chain by
        // SetChainInfoButtonState, so reaching this branch is reported as an error.
        if (!m_activeInfoObject.Definition.HasChain)
        { 
            GuiManager.ErrorMessage("Object Chain Info button was pressed for an active object that has no chain: " + m_activeInfoObject);
            return;
        }
        
        // The discovery menu is stacked over existing popups and can't be closed by tapping
        // outside it.
        PopupManager.Show
        (
            new DiscoveryMenuDefinition(m_activeInfoObject.Definition, DiscoveryMenuTypeID.ChainInfo).SetExternalTapClose(false), 
            PopupAdditionMode.STACK
        );
    }

    public void UpdateActionButtonState()
    {
        if (m_activeInfoObject == null)
        {
            return;
        }

        // An empty ActionText hides the button. Otherwise the button shows the text with two
        // trailing spaces and is enabled only while the object has taps available.
        if (m_activeInfoObject.Definition.ActionText == string.Empty)
        {
            Button_Action.gameObject.SetActive(false);
        }
        else
        {
            Button_Action_Text.text = m_activeInfoObject.Definition.ActionText + "  ";
            Button_Action.gameObject.SetActive(true);
            Button_Action.isEnabled = m_activeInfoObject.HasTapsAvailable;
        }
    }

    public void ShowFor(DrawnObject selectedObject)
    {
        // Reselecting the same object returns early without rebuilding the bar, so changed values
        // need UpdateActionButtonState or a deselect first.
        if (selectedObject == m_activeInfoObject) return;

        m_activeInfoObject = selectedObject;

        ObjectName.text     = selectedObject.Definition.InfoPanelHeadlineText;
        ObjectName.color    = selectedObject.Definition.Rarity.TextColor;
        ObjectName.effectColor = selectedObject.Definition.Rarity.TextShadowColor;
        ObjectDesc.text     = selectedObject.GetDescriptionForInfoBar(); 

        UpdateActionButtonState();        

        // Sellability depends on whether play is in an event area.
        if (selectedObject.Definition.GetIsSellable(Game.InAnEventArea))
        {
            int sellValue = selectedObject.SellValue;
            Button_Sell_Amount.text = sellValue.ToString();

            // A positive value shows the coin icon, the label and the amount. A value of zero or
            // less shows only the trash icon, so an object worth 0 is offered as trash.
            if (sellValue > 0)
            {
                SellIcon.gameObject.SetActive(true);
                Label_SellText.gameObject.SetActive(true);
                Button_Sell_Amount.gameObject.SetActive(true);

                TrashIcon.gameObject.SetActive(false);
            }
            else
            {
                TrashIcon.gameObject.SetActive(true);// trash
                SellIcon.gameObject.SetActive(false);
                Label_SellText.gameObject.SetActive(false);
                Button_Sell_Amount.gameObject.SetActive(false);
            }

            Button_Sell.gameObject.SetActive(true);
        }
        else
        {
            // When the object can't be sold, the whole sell button is hidden, and SellIcon is
            // reset to active for the next sellable object.
            TrashIcon.gameObject.SetActive(false);

            SellIcon.gameObject.SetActive(true);

            Button_Sell.gameObject.SetActive(false);
        }
        if(selectedObject.IsAMonster)
        {
            Label_DragonPower.text = selectedObject.AsMonster.MonsterDef.DragonPower.ToString();

            DragonPowerContainer.SetActive(true);
        }
        else
        {
            DragonPowerContainer.SetActive(false);
        }
        
        SetChainInfoButtonState();
    }

    public void ShowForDefinition(MatchObjectDefinition definition)
    {
        // m_activeInfoObject is left untouched here, so the action button below reflects the
        // previously selected object. If nothing was selected, the button is left as it was.
        ObjectName.text     = definition.InfoPanelHeadlineText;
        ObjectName.color    = definition.Rarity.TextColor;
        ObjectName.effectColor = definition.Rarity.TextShadowColor;
        ObjectDesc.text     = definition.DescriptionShort_Base;       

        UpdateActionButtonState();
        
        TrashIcon.gameObject.SetActive(false);

        SellIcon.gameObject.SetActive(true);
        
        Button_Sell.gameObject.SetActive(false);

        DragonPowerContainer.SetActive(false);

        ChainInfoButton_ForDragons.SetActive(false);
        ChainInfoButton_ForNonDragons.SetActive(false);
    }

    /// <summary>
    /// The chain button is hidden for chainless objects; otherwise dragons and other objects each
    /// get their own button variant.
    /// </summary>
    private void SetChainInfoButtonState()
    {
        if (m_activeInfoObject.Definition.HasChain == false)
        {
            ChainInfoButton_ForDragons.SetActive(false);
            ChainInfoButton_ForNonDragons.SetActive(false);
        }
        else if(m_activeInfoObject.IsAMonster)
        {
            ChainInfoButton_ForDragons.SetActive(true);
            ChainInfoButton_ForNonDragons.SetActive(false);
        }
        else
        {
            ChainInfoButton_ForDragons.SetActive(false);
            ChainInfoButton_ForNonDragons.SetActive(true);
        }
    }

    public void ClearInfo()
    {
        // Passes null because ObjectDeselected never reads its argument.
        ObjectDeselected(null);
    }

    public void ObjectDeselected(DrawnObject deselectedObject)
    {
        m_activeInfoObject = null;

        ObjectName.text     = ScriptLocalization.Script.Selection_Nothing;
        ObjectName.color    = Color_NothingSelected;
        ObjectName.effectColor = Rarity.Color_RareBlackBG;
        ObjectDesc.text     = string.Empty;

        // Hiding the action and sell buttons here pairs with UpdateActionButtonState, which
        // returns without changes once the active object is null.
        Button_Action.gameObject.SetActive(false);
        Button_Sell.gameObject.SetActive(false);

        DragonPowerContainer.SetActive(false);

        ChainInfoButton_ForDragons.SetActive(false);
        ChainInfoButton_ForNonDragons.SetActive(false);
    }
}
