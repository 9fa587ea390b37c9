/// <summary>
/// Kinds of item a CRM offer gives.
/// </summary>
public enum OfferItemType
{
    GEM
}
