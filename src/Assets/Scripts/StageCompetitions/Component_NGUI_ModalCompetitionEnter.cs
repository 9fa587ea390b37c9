/*
 * Holds inspector references for a competition entry modal: heart count, refill timer and cost
 * labels, booster shop entries with their purchase buttons, a discount rosette and a
 * life-appointment component. Its only behaviour is Awake, which logs an error that competition
 * events are deprecated each time an instance wakes.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalCompetitionEnter : MonoBehaviour
{
    public UILabel NumHeartsLeftLabel;
    public UILabel TimeUntilRefillLabel;
    public UILabel CostPerPlayLabel;
    public GameObject PositiveLivesUI;
    public GameObject PuchaseLivesOptions;
    public GameObject BoosterShop;

    public UILabel CostOfOneMoreLifeLabel;
    public UILabel CostOfRefillLabel;

    public GameObject HeartIcon;
    public GameObject LivesFull;

    public UILabel labelCostOfOne;
    public UILabel labelCostOfBundle;

    public GameObject descriptionShovel;
    public GameObject descriptionBomb;
    public GameObject descriptionSwapper;

    public GameObject shovelOne;
    public GameObject shovelBundle;
    public GameObject bombOne;
    public GameObject bombBundle;
    public GameObject swapperOne;
    public GameObject swapperBundle;
    public GameObject purchaseButtonShovel;
    public GameObject purchaseButtonBomb;
    public GameObject purchaseButtonSwapper;

    public UILabel quantityShovel;
    public UILabel quantityBomb;
    public UILabel quantitySwapper;

    public GameObject purchaseLivesButton;

    GGBoosterType boosterSelected;

    public Component_NGUI_UITransition m_transitioner;
    public GameObject DiscountRosette;
    public UILabel FullRefillLabel;

    public Component_LifeAppointment appointment;

	void Awake () {
        // This is logged as an error rather than a warning, so it shows up in error output
        // whenever the prefab is loaded.
        Debug.LogError("Competition events are deprecated!");
	}
}
