/*
 * Pressing the button sends message "103" via gmst_sendMsgToAndroid, then opens the ModalStone
 * popup in STACK mode.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_Button_Stones : MonoBehaviour
    {
        public void Event_ButtonPressed()
        {
            gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "103");
            PopupManager.Show("ModalStone", PopupAdditionMode.STACK);
        }
    }
}
