/*
 * Runs a modal for earning a chalice that keeps the definition's confirm callback. Confirm hides
 * the dialog and then runs the callback if there is one. Cancel hides it and sends a
 * rewarded-funnel analytics event.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_ModalEarnChalice : MonoBehaviour, IModalDialog
    {
        private Component_NGUI_UITransition _transitioner;
        private Action _confirmCallback;

        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            _confirmCallback = definition.ConfirmCallback;
        }

        public void Confirm()
        {
            Hide();

            if (_confirmCallback == null)
            {
                return;
            }

            _confirmCallback();
        }

        public void Cancel()
        {
            Hide();

            GGAnalyticsHelper.SendRewardedFunnelEvent("chalice", "cancel");
        }

        public void Hide()
        {
            if (_transitioner == null)
            {
                // The transition is looked up on the first hide and reused after that.
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            }

            _transitioner.Hide();
        }
    }
}
