/// <summary>
/// Challenge level variants; the number is the variant setting minus one.
/// </summary>
public enum ChallengeLevelV2VariantID
{
    Variant0_Preservation = 0,
    Variant2_Normal = 2,
    Variant3_Harder = 3,
    Variant4_EasierFirstPartOnly = 4,
    Variant5_V1TimesPlus2Levels = 5
}
