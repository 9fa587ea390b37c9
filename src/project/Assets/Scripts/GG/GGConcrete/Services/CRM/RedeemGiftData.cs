using System.Collections.Generic;
using BrataRen.MergeDragons.Data;

/// <summary>
/// A gift the CRM holds for the player (Status "WAITING" until redeemed): Amount of Product, or for items the payloads to give.
/// </summary>
public class RedeemGiftData
{
    public string ID { get; set; }
    public string Product { get; set; }
    public string Status { get; set; }
    public int Amount { get; set; }
    public List<CRMRedeemPayloadData> payloads { get; set; } = new List<CRMRedeemPayloadData>();
}
