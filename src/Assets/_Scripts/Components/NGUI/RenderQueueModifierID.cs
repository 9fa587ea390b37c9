public enum RenderQueueModifierID
{
    FRONT,
    BACK,
}
