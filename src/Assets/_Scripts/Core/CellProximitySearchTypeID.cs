public enum CellProximitySearchTypeID
{
	PreferCloser,
	IgnoreDist,
}
