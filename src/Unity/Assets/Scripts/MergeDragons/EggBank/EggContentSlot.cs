// Which egg of the egg bank a content row fills: the unopened egg or one of the three decision eggs.
public enum EggContentSlot
{
    Unopened,
    Decision1,
    Decision2,
    Decision3,
    None
}
