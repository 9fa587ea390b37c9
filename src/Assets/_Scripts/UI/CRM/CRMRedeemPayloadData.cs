namespace BrataRen.MergeDragons.Data
{
    /// <summary>
    /// One item of a CRM gift: the item id and how many.
    /// </summary>
    public class CRMRedeemPayloadData
    {
        public string id { get; set; }
        public int amount { get; set; }
    }
}
