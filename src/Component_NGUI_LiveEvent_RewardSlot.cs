/// <summary>
/// Layout of a live event reward slot, in NGUI pixels: the slot sprite's width and the gap between slots.
/// </summary>
public static class Component_NGUI_LiveEvent_RewardSlot
{
    public const float spriteSize = 128f;
    public const float spriteInnerBuffer = 8f;
}
