public static class MergeDragonsConstants
{
	public const int TIME_IN_SECONDS_ONE_MINUTE = 60;
}
