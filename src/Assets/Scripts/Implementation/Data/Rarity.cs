/*
 * Describes one rarity tier, holding its RarityID, a localization key for its display name, and
 * the label text and shadow colors used to draw it. The static Rarities table builds one instance
 * per tier. The comparison and equality operators look only at RarityID, so two instances with the
 * same id compare equal whatever their colors. FormatRarityLabel applies the colors to an NGUI
 * label.
 */
using I2.Loc;
using UnityEngine;

public class Rarity
{
    /*
    * Static stuff
    */
    public static Color Color_RareGray = new Color(221f/255f, 221f/255f, 221f/255f, 1); // #DDDDDD
    public static Color Color_RareGreen = new Color(124f/255f, 1f, 190f/255f, 1); // #7CFFBEFF
    public static Color Color_RareBlue = new Color(23f/255f, 0/255f, 1f, 1); // #1700FFFF
    public static Color Color_RareOrange = new Color(1f, 0.473f, 0/255f, 1); // #FF7900FF
    public static Color Color_RareYellow = new Color(1f, 227/255f, 0f/255f, 1); // #FFE300FF
    public static Color Color_RarePink = new Color(1f, 0.375f, 0.79f, 1); // #FF60CAFF
    public static Color Color_RareWhiteBG = new Color(220f / 255f, 220f / 255f, 220f / 255f, 142f / 255f);  // #dcdcdc8e
    public static Color Color_RareBlackBG = new Color(0, 0, 0, 0.554f);  // #0000008E
    
    /// <summary>
    /// The Rare tier is the only one paired with the translucent light background color; every
    /// other tier uses the translucent black one.
    /// </summary>
    public static UberDictionary<RarityID, Rarity> Rarities = new UberDictionary<RarityID, Rarity>("Rarities", "Rarity.cs")
    {
        {RarityID.Common, new Rarity(RarityID.Common, "Script/Rarity_Common", Color_RareGray, Color_RareBlackBG)},
        {RarityID.Uncommon, new Rarity(RarityID.Uncommon, "Script/Rarity_Uncommon", Color_RareGreen, Color_RareBlackBG)},
        {RarityID.Rare, new Rarity(RarityID.Rare, "Script/Rarity_Rare", Color_RareBlue, Color_RareWhiteBG)},
        {RarityID.Epic, new Rarity(RarityID.Epic, "Script/Rarity_Epic", Color_RareOrange, Color_RareBlackBG)},
        {RarityID.Legendary, new Rarity(RarityID.Legendary, "Script/Rarity_Legendary", Color_RareYellow, Color_RareBlackBG)},
        {RarityID.Mythical, new Rarity(RarityID.Mythical, "Script/Rarity_Mythical", Color_RarePink, Color_RareBlackBG)}
    };
    
    /*
     * End static stuff
     */
    
    public RarityID Rareness;
    private readonly string m_locKey_Name;
    public Color TextColor;
    public Color TextShadowColor;

    public Rarity(RarityID id, string name_locID, Color textColor, Color textShadowColor)
    {
        Rareness = id;
        m_locKey_Name = name_locID;
        TextColor = textColor;
        TextShadowColor = textShadowColor;
    }

    /// <summary>
    /// The key is resolved on every read, so the name follows the current language rather than the
    /// one active when the object was built.
    /// </summary>
    public string Name{ get {return ScriptLocalization.Get(m_locKey_Name);}}
    
    public void FormatRarityLabel(UILabel label)
    {
        // The shadow color goes into the label's effectColor.
        label.color = TextColor;
        label.effectColor = TextShadowColor;
    }
    
    public void FormatRarityLabel(UILabel label, string text) // Convenience method for setting text while we're at it
    {
        label.text = text;
        FormatRarityLabel(label);
    }
    /// <summary>
    /// Ordering uses the numeric value of RarityID, so tier order is the enum's value order.
    /// </summary>
    public static bool operator >(Rarity r1, Rarity r2)
    {
        return r1.Rareness > r2.Rareness;
    }
    public static bool operator <(Rarity r1, Rarity r2)
    {
        return r1.Rareness < r2.Rareness;
    }
    public static bool operator >=(Rarity r1, Rarity r2)
    {
        return r1.Rareness >= r2.Rareness;
    }
    public static bool operator <=(Rarity r1, Rarity r2)
    {
        return r1.Rareness <= r2.Rareness;
    }
    public static bool operator ==(Rarity r1, Rarity r2)
    {
        return r1.Rareness == r2.Rareness;
    }
    public static bool operator !=(Rarity r1, Rarity r2)
    {
        return r1.Rareness != r2.Rareness;
    }
    public override bool Equals(object r2)
    {
        // The cast to object makes this a reference null check; the overloaded == would read
        // Rareness from a null operand.
        if ((object)(r2 as Rarity) == null) {
            return false;
        }
        // Goes through the overloaded ==, so equality means the same RarityID rather than the same
        // instance.
        return r2 as Rarity == this;
    }
    
}
