/// <summary>
/// A gift code the player redeemed: the Product it gives and the Amount.
/// </summary>
public class RedeemedCodeData
{
    public string Code { get; set; }
    public string Product { get; set; }
    public int Amount { get; set; }
}
