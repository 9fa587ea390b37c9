/*
 * Shows a purchase panel for one of three premium lands and starts its purchase.
 * ShowForPremiumLandId remembers the land id, fills in the price, preview sprite, star requirement
 * and discount for it, and enables buying only when the goal is complete.
 * Event_PurchaseButtonPressed reads that stored id, so the panel must be shown before a purchase
 * can start. PurchasesCallBack hands the result code to Billing and closes the panel.
 */
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_PremiumLand : MonoBehaviour
{

    public UIButton PurchaseButton;
    public UILabel PriceText;
    public Component_NGUI_DrawnObjectIcon premiumLandIcon;
    public UISprite LandPreview;
    public UILabel PremiumLandDescription;
    public UILabel DiscountPercentageLabel;

    /// <summary>
    /// Set by ShowForPremiumLandId and read by Event_PurchaseButtonPressed; while it is unset, no
    /// purchase branch matches.
    /// </summary>
    private string premiumLandId;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowForPremiumLandId(string premiumLandId, bool isGoalComplete)
    {
        this.premiumLandId = premiumLandId;

        int requiredStars, discount;
        // An unknown id logs an error and returns before SetActive, so the panel stays as it was,
        // though the id has already been stored.
        if (premiumLandId == "premium_land")
        {
            PriceText.text = "$4.99";
            LandPreview.spriteName = "Premium Land 1";
            requiredStars = 33;
            discount = 58;
        }
        else if (premiumLandId == "premium_land_2")
        {
            PremiumCurrencyPackDefinition premiumLand2Def = PremiumCurrencyPackDefinition.GetPremiumLand2Definition();
            PriceText.text = "$4.99";
            LandPreview.spriteName = "Premium Land 2";
            requiredStars = 17;
            // The discount follows the active definition variant: 79 when its UnityID is
            // "premium_land_2c", otherwise 58.
            discount = (premiumLand2Def.UnityID == "premium_land_2c") ? 79 : 58;
        }
        else if (premiumLandId == "premium_land_3")
        {
            PriceText.text = "$4.99";
            LandPreview.spriteName = "Premium_Land_3";
            requiredStars = 33;
            discount = 58;
        }
        else
        {
            Debug.LogError("Premium land Id unknown: " + premiumLandId);
            return;
        }

        gameObject.SetActive(true);
        // Both description strings take the star count, for example 17 for premium_land_2, so the
        // locked text can name the requirement.
        PurchaseButton.isEnabled = isGoalComplete;
        PremiumLandDescription.text = isGoalComplete 
            ? string.Format(I2.Loc.ScriptLocalization.Script.PremiumLand_Description, requiredStars)
            : string.Format(I2.Loc.ScriptLocalization.Script.PremiumLand_Description_Locked, requiredStars);
        // A discount of 58 shows as "-58%".
        DiscountPercentageLabel.text = "-" + discount + "%";
    }

    public void Event_HidePressed()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound[2]);
        Hide();
    }

    public void Event_PurchaseButtonPressed()
    {

        // When purchasing is not possible, a one-button popup is stacked and Billing is never
        // called.
        if (!Game.CanMakePurchase())
        {

            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body), PopupAdditionMode.STACK);

            return;
        }

        // The matching definition is passed to Billing together with this object's name; an id
        // matching no branch does nothing.
        if (premiumLandId == "premium_land") {
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLandDefinition(), transform.name);
        } else if (premiumLandId == "premium_land_2"){
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLand2Definition(), transform.name);
        } else if (premiumLandId == "premium_land_3") {
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLand3Definition(), transform.name);
        }
    }

    /// <summary>
    /// The panel closes after forwarding, whatever the code says.
    /// </summary>
    public void PurchasesCallBack(string code)
    {
        Billing.Instance.PurchasesCallBack(code);
        Hide();
    }

}
