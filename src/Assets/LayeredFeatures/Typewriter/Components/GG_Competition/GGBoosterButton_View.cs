/*
 * Holds inspector references for a booster button; its only runtime behaviour is logging an error
 * on Awake.
 */
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
    public class GGBoosterButton_View : MonoBehaviour
    {
        public GGBoosterType GGBoosterType;
        public GameObject SelectedState;
        public GameObject PurchaseButton;
        public GameObject Rays;
        public UILabel Quantity;
        void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
}
