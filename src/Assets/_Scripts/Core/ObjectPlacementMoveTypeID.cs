public enum ObjectPlacementMoveTypeID
{
	Swoop,
	Jump,
}
