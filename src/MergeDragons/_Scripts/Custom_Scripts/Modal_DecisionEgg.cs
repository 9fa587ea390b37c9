/*
 * Drives the jeweled decision-egg popup. Show lazily creates the header icon, hides the confirm
 * button and plays a celebration sound. ItemSelected reveals the confirm button once the player
 * has picked something. OnConfirmClick submits the choice to GGDecisionEggManager and closes the
 * selection UI only if the submit succeeds.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_DecisionEgg : Singleton<Modal_DecisionEgg>
    {
        public GameObject                       OkayButton;
        public Component_NGUI_UITransition      Transition;

        public Component_NGUI_DrawnObjectIcon   HeaderIcon;

        public void Show()
        {
            // The icon is created only once; later Show calls reuse the one already drawn.
            if(!HeaderIcon.HasDrawnObject)
            {
                DrawnObject.CreateIcon_ForNGUI("JeweledEggDecision", HeaderIcon);
            }
            // The okay button starts hidden on every Show, so a confirm is only possible after
            // ItemSelected has run for this opening.
            OkayButton.SetActive(false);
            Transition.Show();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_MediumCelebration_4);
        }

        public void OnConfirmClick()
        {
            // If Submit returns false, the popup stays open and no confirm sound plays.
            if( GGDecisionEggManager.Submit() )
            {
                Singleton<InLevel_UIEventHandler>.Instance.HideDecisionEggSelection();

                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.ConfirmEggDecision);
            }
        }

        public void ItemSelected()
        {
            OkayButton.SetActive(true);
        }


        public void Hide()
        {
            Transition.Hide();
        }
    }
}
