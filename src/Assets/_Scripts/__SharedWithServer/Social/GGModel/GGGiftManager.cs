/*
 * Picks a random gift reward id by weight from a fixed table.
 */
using UnityEngine;

public class GGGiftManager
{
    /// <summary>
    /// The weights are relative, not percentages: they sum to 0.7849, so Magic_Coin_1_Root's 0.285
    /// gives about 36%. Entries with a weight of 0 are never chosen.
    /// </summary>
    private static GGGiftVO[] GiftData = new GGGiftVO[]
    {
        new GGGiftVO("Dreamflower_3", 0.0033f),
        new GGGiftVO("Dreamflower_2", 0.015f),
        new GGGiftVO("Magic_Coin_1_Root", 0.285f),
        new GGGiftVO("Life_Orb_1_Root", 0.285f),
        new GGGiftVO("Dreamflower_1", 0.02f),
        new GGGiftVO("Green_Tree_1", 0.02f),
        new GGGiftVO("Green_Tree_2", 0.0033f),
        new GGGiftVO("Elder_Tree_1", 0.0033f),
        new GGGiftVO("Autumn_Tree_Leaf", 0.02f),
        new GGGiftVO("Grass_1", 0.000f),
        new GGGiftVO("Unearthed Skeleton", 0.000f),
        new GGGiftVO("Dragon_Friend_0", 0.03f),
        new GGGiftVO("Dragon_Friend_0_Fragment", 0.1f),
    };
    
    public static GGGiftVO GetRandomGift()
    {
        // Fallback used when no entry passes the check, for example when the roll lands exactly on
        // the total.
        GGGiftVO gift = GiftData[0];
        
        float totalChance = 0f;
        foreach (GGGiftVO g in GiftData)
        {
            totalChance += g.chance;
        }
        
        // Random.value lies in [0, 1], so r can span the whole weight total.
        float r = Random.value * totalChance;
        
        float cumulativeChance = 0f;
        for (int i = 0; i < GiftData.Length; ++i)
        {
            GGGiftVO item = GiftData[i];
            cumulativeChance += item.chance;
            // Walks the running total until it first exceeds r; with r = 0.3 it passes 0.0033 and
            // 0.0183, then 0.3033 > 0.3 picks Magic_Coin_1_Root.
            if (cumulativeChance > r)
            {
                gift = item;
                break;
            }
        }
        
        return gift;
    }
}

/// <summary>
/// Pairs a reward id with its weight for GetRandomGift.
/// </summary>
public class GGGiftVO
{
    public string rewardId;
    public float chance;

    public GGGiftVO(string rewardId, float chance)
    {
        this.rewardId = rewardId;
        this.chance = chance;
    }
}
