// What the egg bank gives when opened: the collected eggs, plus a mystery egg when earned.
public class GGRoyalEggBankContents
{
    public string[] prefabs;
    public bool rewardMysteryEgg;
}
