/// <summary>
/// The definition of a living object of the board (one that animates, like a dragon).
/// </summary>
public class BeingDefinition : MatchObjectDefinition
{
	public BeingDefinition( ExcelRow row ) : base( row )
	{
	}
}
