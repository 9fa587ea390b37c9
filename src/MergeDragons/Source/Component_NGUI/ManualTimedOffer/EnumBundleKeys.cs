/// <summary>
/// Values stored in the database under a bundle's ID (see BundleState).
/// </summary>
public static class EnumBundleKeys
{
	public const int SHOW_POPUP = (int)BundleState.SHOW_POPUP;
}
