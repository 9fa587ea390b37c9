/// <summary>
/// Holds one gift record: which player, which gift, and the request key it came with.
/// </summary>
public class GGGiftModel
{
    public string PlayerId;
    public string GiftId;
    public string GiftRequestKey;

    public GGGiftModel(string i_playerId, string i_giftId, string i_giftRequestKey)
    {
        PlayerId = i_playerId;
        GiftId = i_giftId;
        GiftRequestKey = i_giftRequestKey;
    }
}
