public enum NeighborHealStateID
{
	Inactive,
	CountDownBeforeVFX,
	PlayVFX,
	CountDownToHeal,
	Done,
}
