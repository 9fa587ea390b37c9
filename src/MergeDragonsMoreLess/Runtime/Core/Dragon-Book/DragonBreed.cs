namespace BrataRen.MergeDragons.DragonBook
{
    /// <summary>
    /// One dragon breed of the Dragon Book, as the breed data tables list it.
    /// </summary>
    public class DragonBreed
    {
        public string id;
        public MonsterTypeID type;
        public RarityID rarity;
        public int sortOrder;
        public string shortNameKey;
    }
}
