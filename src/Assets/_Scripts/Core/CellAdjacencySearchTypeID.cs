public enum CellAdjacencySearchTypeID
{
	AllowAll,
	MustMatch,
}
