/// <summary>
/// The goal chains of a level.
/// </summary>
public enum GoalChainID
{
	NONE,
	A,
	B,
	C
}
