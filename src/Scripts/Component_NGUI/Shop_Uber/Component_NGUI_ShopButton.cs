using UnityEngine;

/// <summary>
/// A shop button's pip: how many items can be bought now, and a "new" marker for items waiting to be unlocked.
/// </summary>
public class Component_NGUI_ShopButton : MonoBehaviour
{
    public GameObject m_pipContainer;
    public UILabel m_pipCount;
    public GameObject m_newItemMarker;

    public void SetPipStatus(int count)
    {
        if (m_pipContainer != null)
            m_pipContainer.SetActive(count > 0);
        if (m_pipCount != null)
            m_pipCount.text = count.ToString();
    }

    public void SetNewItemStatus(bool hasNewItems)
    {
        if (m_newItemMarker != null)
            m_newItemMarker.SetActive(hasNewItems);
    }
}
