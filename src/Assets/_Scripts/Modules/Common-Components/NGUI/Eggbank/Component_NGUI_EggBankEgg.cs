using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// One slot of the egg bank's egg list (Modal_EggBank.EggList): shows the egg kept there. A jeweled egg not yet
    /// opened is opened by a tap into the egg the Unopened slot of the egg content data gives.
    /// </summary>
    public class Component_NGUI_EggBankEgg : MonoBehaviour, IListData
    {
        public Component_NGUI_DrawnObjectIcon Icon;

        GGEggBankItemDefinition m_egg;

        public void SetData(object data)
        {
            m_egg = data as GGEggBankItemDefinition;
            Icon.gameObject.SetActive(m_egg != null);

            if (m_egg != null)
            {
                DrawnObject.CreateIcon_ForNGUI(m_egg.Name, Icon);
            }
        }

        public void OnTapped()
        {
            if (m_egg != null && GGEggBankItemDefinition.IsUnopened(m_egg.Name))
            {
                GGEggBankManager.Open(m_egg, GGDecisionEggManager.GetEggNameForSlot(EggContentSlot.Unopened));
            }
        }
    }
}
