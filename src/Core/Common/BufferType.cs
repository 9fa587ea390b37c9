/// <summary>
/// How the analytics service buffers its events before sending them.
/// </summary>
public enum BufferType
{
    ASYNC
}
