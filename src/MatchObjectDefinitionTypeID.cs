public enum MatchObjectDefinitionTypeID
{
    Monster,
}
