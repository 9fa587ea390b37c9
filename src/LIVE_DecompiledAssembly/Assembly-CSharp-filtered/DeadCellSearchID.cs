public enum DeadCellSearchID
{
	NeedsHealing,
}
