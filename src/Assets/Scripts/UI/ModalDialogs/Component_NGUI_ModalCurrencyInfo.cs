/*
 * Fills a currency info panel for the currency type chosen in the inspector. The label shows the
 * current amount over the cap, and the slider shows their ratio. The definition argument is not
 * read.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using I2.Loc;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalCurrencyInfo : MonoBehaviour, IModalDialog
{
	//defined in Unity
    public CurrencyID m_currencyType;
    public UILabel Label_CurrentAmount;
    public UISlider Slider_CurrencyBar;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        //Get the stuff
        int currentCurrencyAmount = Currencies.CurrencyAmounts[m_currencyType];
        int currentCurrencyCap = Currencies.CurrencyCaps[m_currencyType];

        //Set the text
        Label_CurrentAmount.text = string.Format("{0:n0} / {1:n0}", currentCurrencyAmount, currentCurrencyCap);

        //SLIDER SET
        Slider_CurrencyBar.value = ((float)currentCurrencyAmount) / ((float)currentCurrencyCap);
    }
}
