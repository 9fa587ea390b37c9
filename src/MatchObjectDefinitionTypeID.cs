public enum MatchObjectDefinitionTypeID
{
	None,
	Monster,
}
