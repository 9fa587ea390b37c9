// The egg bank's A/B-test settings: whether it is on and how breaking it open is priced.
public struct GGEggBankVariant
{
    public bool isEnabled;
    public Pricing pricing;

    public class Pricing
    {
        // Flat: one price; otherwise the price is per collected egg.
        public bool isFlat;
        public int value;
    }
}
