using System.Collections.Generic;

/// <summary>
/// An offer as the CRM service assigns it (the CRM request controller fills it from the assignment); MDCRMOffer is the game's copy.
/// Times are in seconds; Savings is a fraction (0.3 = 30% off).
/// </summary>
public class CRMOffer
{
    public string Id;
    public string Name;
    public string Description;
    public string OfferType;
    public string BundleId;
    public string Currency;
    public int Price;
    public float Savings;
    public bool IsGemPurchase;
    public bool IsOneTime;
    public double DurationSeconds;
    public double CooldownSeconds;
    public int ShowCount;
    public string ImageLink;
    public List<OfferItem> OfferedItems = new List<OfferItem>();
}
