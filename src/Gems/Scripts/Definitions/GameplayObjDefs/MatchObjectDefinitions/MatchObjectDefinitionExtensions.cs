/// <summary>
/// Looks up an object definition by prefab name: "Prefab".MatchObjectDefinition(true).
/// </summary>
public static class MatchObjectDefinitionExtensions
{
	public static MatchObjectDefinition MatchObjectDefinition( this string prefabName, bool errorIfMissing )
	{
		if ( global::MatchObjectDefinition.Definitions.ContainsKey( prefabName ) )
			return global::MatchObjectDefinition.Definitions[prefabName];

		if ( errorIfMissing )
			GuiManager.ErrorMessage( "No object definition for the prefab name: " + prefabName );
		return null;
	}
}
