/*
 * Pressing the button sends message "105" via gmst_sendMsgToAndroid, then stacks the energy popup,
 * using the world-map variant while Game.InWorld is true.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_Button_Energy : MonoBehaviour
    {
        public void Event_ButtonPressed()
        { 
            gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "105");
            PopupManager.Show(Game.InWorld ? "ModalEnergyWorldMap" : "ModalEnergy", PopupAdditionMode.STACK);
        }
    }
}
