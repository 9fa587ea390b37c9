using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// An item of the build shop (the NGUI_BuildMenu_Scroll_Item view): what it builds and its cost, locked until the player has
/// its stars. Tapped: unlocks once its stars are earned, else builds the item in a free cell of the area for its cost.
/// </summary>
public class Component_NGUI_BuildMenu_Scroll_Item : MonoBehaviour
{
    public UIButton m_button;
    public Component_NGUI_DrawnObjectIcon m_drawnItemIcon;
    public UILabel m_itemName;
    public UILabel m_cost;
    public GameObject m_container_unlockedItems;
    public GameObject m_container_lockedItems;
    public UILabel m_unlockStarCount;

    [System.NonSerialized]
    public BuildMenu_ItemDefinition m_itemDefinition;

    public int CurrentCost;

    public void SetInfo(BuildMenu_ItemDefinition def)
    {
        m_itemDefinition = def;
        m_itemName.text = def.ObjectDef.Name;
        DrawnObject.CreateIcon_ForNGUI(def.ObjectDef.PrefabName, m_drawnItemIcon);
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        CurrentCost = m_itemDefinition.GetCurrentCost();
        m_cost.text = string.Format("{0:n0}", CurrentCost);
        m_unlockStarCount.text = LevelDataManager.TotalStarsEarned + "/" + m_itemDefinition.StarsToUnlock;
        m_container_lockedItems.SetActive(!m_itemDefinition.Unlocked);
        m_container_unlockedItems.SetActive(m_itemDefinition.Unlocked);

        bool canBuy = m_itemDefinition.Unlocked && Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost);
        m_button.isEnabled = canBuy || m_itemDefinition.ReadyToUnlock;
        m_cost.color = canBuy ? Currencies.Color_CurrencyText : Currencies.Color_CurrencyTextUnaffordable;
    }

    public void Event_Pressed()
    {
        if (m_itemDefinition.Locked)
        {
            return;
        }

        if (m_itemDefinition.ReadyToUnlock)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock);
            ShopSaveManager.NewUnlockActivated(m_itemDefinition.SaveID);
            UpdateInfo();
            Currencies.UpdateShopPips();
            return;
        }

        if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost))
        {
            if (m_itemDefinition.CurrencyType == CurrencyID.Premium)
            {
                Currencies.ShowNotEnoughPremiumCurrency();
            }
            return;
        }

        DrawnObject obj = DrawnObject.CreateInFreeCell(m_itemDefinition.ObjectDef.PrefabName, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, false);
        FloatingText.CreateInfoText("+" + obj.Definition.Name + "!", InfoTextColorID.Green, obj, TextAppearLocationID.Right);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);
        CameraManager.Instance.SetFollowTarget(obj);

        Currencies.Charge(m_itemDefinition.CurrencyType, CurrentCost, EnumEconSpendType.BUY_ITEM, m_itemDefinition.ObjectDef);
        Track.PurchasedStoreOrBuildItem(m_itemDefinition.ObjectDef.PrefabName, CurrentCost, m_itemDefinition.CurrencyType);
        Component_NGUI_BuildMenu.RefreshCurrentlyShowingMenuItems();
    }
}
