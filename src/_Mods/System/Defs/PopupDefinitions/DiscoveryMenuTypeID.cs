// What the discovery menu shows: a newly discovered item, or the chain of an item the player asked about.
public enum DiscoveryMenuTypeID
{
	Discovery,
	ChainInfo
}
