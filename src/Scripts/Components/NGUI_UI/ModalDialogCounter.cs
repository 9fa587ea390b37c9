/*
 * Counts enabled modal components in one static counter shared by all instances: enabling adds one
 * and disabling subtracts one, and Clear forces the count back to zero.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class ModalDialogCounter : MonoBehaviour
    {
        private static int _numEnabledModals = 0;

        void OnEnable()
        {
            _numEnabledModals++;
        }

        void OnDisable()
        {
            _numEnabledModals--;
        }

        public static bool AreAnyPopupsShowing()
        {
            return _numEnabledModals > 0;
        }

        public static void Clear()
        {
            _numEnabledModals = 0;
        }
    }
}
