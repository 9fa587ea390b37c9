// How an egg bank content row picks its egg: a dupe of a collected egg, a purchased egg (evenly or weighted by count), or none.
public enum SpecialSelector
{
    Dupe,
    Purchased,
    PurchasedWeighted,
    None
}
