using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    /// <summary>
    /// A slot of the victory chest room: its chest and state; tapping a chest opens its unlock / collect dialog.
    /// </summary>
    public class Component_NGUI_VictoryChestRoom_ChestItem : MonoBehaviour
    {
        public int chestIndex;
        public UILabel labelState;
        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;

        public void SetChest()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
            drawnObjectIcon.gameObject.SetActive(chest.IsNotEmpty());
            if (!chest.IsNotEmpty())
            {
                labelState.text = I2.Loc.ScriptLocalization.Dialogs.Chest_Room_Empty_Slot;
                return;
            }

            DrawnObject.CreateIcon_ForNGUI(chest.m_chestPrefabName, drawnObjectIcon, false, true);
            RefreshState(chest);
        }

        private void RefreshState(VictoryChestVO chest)
        {
            switch (chest.GetState())
            {
                case VictoryChestState.Locked:
                    labelState.text = I2.Loc.ScriptLocalization.Dialogs.Chest_Room_Locked;
                    break;
                case VictoryChestState.Unlocking:
                    labelState.text = chest.GetFormattedTimeRemaining();
                    break;
                case VictoryChestState.Ready:
                    labelState.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Ready_;
                    break;
            }
        }

        private void Update()
        {
            VictoryChestVO chest = VictoryChestManager.chestsInventory[chestIndex];
            if (chest.IsNotEmpty() && chest.IsUnlocking())
                RefreshState(chest);
        }

        public void Event_Pressed()
        {
            if (VictoryChestManager.chestsInventory[chestIndex].IsNotEmpty())
                PopupManager.Show(new PurchaseConfirmationDefinition(chestIndex), PopupAdditionMode.STACK);
        }
    }
}
