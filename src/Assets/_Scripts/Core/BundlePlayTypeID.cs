/// <summary>
/// How a sound is picked from an audio bundle.
/// </summary>
public enum BundlePlayTypeID
{
	Random,
	Sequential,
	BasedOnItemLevel
}
