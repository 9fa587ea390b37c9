/// <summary>
/// Status codes the friend backend answers a send-gift call with (0 is success, -1 not signed in).
/// </summary>
public enum GiftErrorCode
{
	SEND_GIFT_NOT_FRIENDS = -2
}
