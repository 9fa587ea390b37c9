/// <summary>
/// One thing a CRM offer gives: gems, or Amount of the item ItemId.
/// </summary>
public class OfferItem
{
    public OfferItemType Type { get; set; }
    public string ItemId { get; set; }
    public int Amount { get; set; }
}
