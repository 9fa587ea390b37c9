/// <summary>
/// Whether a bundle is bought with gems or in the store.
/// </summary>
public enum BundlePurchaseType
{
    STORE,
    GEM
}
