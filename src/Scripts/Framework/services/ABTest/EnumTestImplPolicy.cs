public enum EnumTestImplPolicy
{
	WEAK,
	STRICT,
}
