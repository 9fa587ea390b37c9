using UnityEngine;

/// <summary>
/// One reward of the take-home menu: the object (a definition and how many, or an object of the level), free or at its
/// take-home cost in gems. A tap selects or unselects it; it can't be selected while the player can't afford it.
/// </summary>
public class Component_NGUI_BringHomeMenuItem : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_costLabel;
    public UILabel m_countLabel;
    public GameObject m_freeBadge;
    public GameObject m_selectionHighlight;
    public Component_NGUI_DrawnObjectIcon m_icon;
    public UIButton m_button;

    public MatchObjectDefinition m_drawnObjectDef;
    public DrawnObject m_drawnObjectInstance;
    public int m_count = 1;
    public bool m_free;
    public bool m_isVictoryChest;
    public bool m_selected;

    public void SetInfo(MatchObjectDefinition def, bool isFree, int count)
    {
        m_drawnObjectDef = def;
        m_drawnObjectInstance = null;
        m_free = isFree;
        m_count = count;
        ShowInfo();
    }

    public void SetInfo(DrawnObject obj, bool isFree)
    {
        m_drawnObjectDef = obj.Definition;
        m_drawnObjectInstance = obj;
        m_free = isFree;
        m_count = 1;
        ShowInfo();
    }

    public void UpdateAffordability()
    {
        bool affordable = CanAfford();
        if (m_button != null)
            m_button.isEnabled = affordable || m_selected;
        if (m_costLabel != null)
            m_costLabel.color = affordable ? Color.white : Color.red;
    }

    // Sent by a tap on the item.
    void OnClick()
    {
        if (!m_selected && !CanAfford())
            return;
        m_selected = !m_selected;
        if (m_selectionHighlight != null)
            m_selectionHighlight.SetActive(m_selected);
        Component_NGUI_BringHomeMenu.UpdateNumSelected(m_selected ? 1 : -1);
        Component_NGUI_BringHomeMenu.UpdateAffordabilityOfAllItems();
    }

    // Free items, and paid ones while the gems left after the other selected paid items cover this one's cost.
    private bool CanAfford()
    {
        if (m_free || m_drawnObjectDef == null || m_drawnObjectDef.TakeHomeCost <= 0)
            return true;
        int committed = 0;
        foreach (Component_NGUI_BringHomeMenuItem item in Component_NGUI_BringHomeMenu.GetSelectedItems())
        {
            if (item != this && !item.m_free && item.m_drawnObjectDef != null)
                committed += item.m_drawnObjectDef.TakeHomeCost;
        }
        return Currencies.CanAfford(CurrencyID.Premium, committed + m_drawnObjectDef.TakeHomeCost);
    }

    private void ShowInfo()
    {
        m_selected = false;
        if (m_nameLabel != null)
            m_nameLabel.text = m_drawnObjectDef.Name;
        if (m_countLabel != null)
            m_countLabel.text = m_count > 1 ? "x" + m_count : string.Empty;
        if (m_costLabel != null)
            m_costLabel.text = m_free ? string.Empty : m_drawnObjectDef.TakeHomeCost.ToString();
        if (m_freeBadge != null)
            m_freeBadge.SetActive(m_free);
        if (m_selectionHighlight != null)
            m_selectionHighlight.SetActive(false);
        if (m_icon != null)
            DrawnObject.CreateIcon_ForNGUI(m_drawnObjectDef.PrefabName, m_icon);
        UpdateAffordability();
    }
}
