// The analytics SDK's event queue, as LorraVex sees it. Analytics go to the analytics service, which sends
// nothing anywhere here (it is a plain stand-in), so no event ever waits to be sent.
public static class GA
{
    public static bool HasPendingEvents()
    {
        return false;
    }
}
