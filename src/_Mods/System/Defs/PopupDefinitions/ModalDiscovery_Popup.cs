/// <summary>
/// Popup definition named ModalDiscovery that carries an item definition and a menu type.
/// </summary>
public class DiscoveryMenuDefinition : ModalDialogDefinition
{
	public MatchObjectDefinition Definition;

	public DiscoveryMenuTypeID Type;

	public DiscoveryMenuDefinition(MatchObjectDefinition definition, DiscoveryMenuTypeID type)
		: base("ModalDiscovery")
	{
		Definition = definition;
		Type = type;
	}
}
