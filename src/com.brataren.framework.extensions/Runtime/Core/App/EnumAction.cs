public enum EnumAction
{
	FRESH,
	UPDATE,
}
