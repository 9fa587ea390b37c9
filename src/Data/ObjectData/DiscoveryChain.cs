/*
 * Groups object definitions into ordered chains, held in the static DiscoveryChains map and keyed
 * by English chain name. AddToChain creates a chain when it sees a definition at position 1 and
 * looks the chain up for any other position, so position 1 must be added first. Slots are indexed
 * by ChainPosition - 1, and ChainSize counts the filled slots, which lookups treat as the chain's
 * length.
 */
using UnityEngine;

using BrataRen.MergeDragons;


public class DiscoveryChain
{
	public int ChainSize;
	/// <summary>
	/// The array has a fixed k_MAX_CHAIN_PLANNED_FOR slots, so ChainPosition must lie between 1 and
	/// that count.
	/// </summary>
	public MatchObjectDefinition[] Chain = new MatchObjectDefinition[ k_MAX_CHAIN_PLANNED_FOR ];
	public static int k_MAX_CHAIN_PLANNED_FOR = 18;
	
	public static UberDictionary<string, DiscoveryChain> DiscoveryChains = new UberDictionary<string, DiscoveryChain>( "Discovery Chains", "DiscoveryChain.cs" );


	//Called typically by UI, for UI decoration on discovery panels or sibling slots that don't exit yet.
	public static MatchObjectDefinition GetChainSiblingAtIndex( MatchObjectDefinition def, int chainOrder1Based )
	{
		if( def == null || DiscoveryChains.ContainsKey( def.EnglishChainName ) == false ) {
			return null;
		}
		
		DiscoveryChain chain = DiscoveryChains[ def.EnglishChainName ];
		
		// For example, chainOrder1Based 3 reads index 2 and needs a ChainSize of at least 3.
		int chainIndex = chainOrder1Based - 1;
		if( chainIndex < 0 ) {
			GuiManager.ErrorMessage( "DiscoveryChain::GetChainSiblingAtIndex() was given a chainOrder1Based that was 0, which is not allowed. These are 1-based. In chain: " + def.EnglishChainName );
			return null;
		}
		
		if( chainIndex >= chain.ChainSize ) {
			GuiManager.ErrorMessage( "DiscoveryChain::GetChainSiblingAtIndex() was given a chainOrder1Based that was greater than the size of the chain: " + chainOrder1Based + " in chain: " + def.EnglishChainName );
			return null;
		}
		
		return chain.Chain[ chainIndex ];
	}


	public MatchObjectDefinition GetNextAfter( MatchObjectDefinition afterThisObject )
	{
		// Position 4 maps to index 3, so this returns the definition at index 4, the fifth in the
		// chain. It returns null once the next index reaches ChainSize.
		int indexOfAfterThis0Based = afterThisObject.ChainPosition - 1;

		int nextIndex = indexOfAfterThis0Based + 1;
		if( nextIndex >= ChainSize ) {
			return null; //This is the end of our chain.
		}
		
		return Chain[ nextIndex ];
	}
	
	
	public static DiscoveryChain AddToChain( MatchObjectDefinition def )
	{
		if( def.HasChain == false ) {
			return null;
		}
		
		DiscoveryChain chain;
		if( def.ChainPosition == 1 ) {
			chain = new DiscoveryChain();
			DiscoveryChains.Add( def.EnglishChainName, chain );
		}
		else {
			chain = DiscoveryChains[ def.EnglishChainName ];
		}
		
		chain.Add( def );
		return chain;
	}
	
	
	public static bool IsDiscoveredBreed( string chainLocKey )
	{
		string chainNameEnglish = LanguageManager.GetEnglish( chainLocKey );
		if( !DiscoveryChains.ContainsKey( chainNameEnglish ) ) {
			return false; //Input is not a real DiscoveryChain Name.
		}

		DiscoveryChain chain = DiscoveryChains[ chainNameEnglish ];
		// A breed counts as discovered when any non-egg member is Discovered or any member is
		// JustDiscoveredAndUnlockable.
		for( int i = 0; i < chain.ChainSize; ++i ) {
			MatchObjectDefinition def = chain.Chain[ i ];
			if( ( def.IsEgg == false && def.m_discoveryState == DiscoveryItemStateID.Discovered )
			    || def.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable ) {
				return true;
			}
		}
		
		return false;
	}
	

	private void Add( MatchObjectDefinition def )
	{
		// A second definition at a position that is already filled is reported and dropped, and
		// ChainSize stays unchanged.
		if( Chain[ def.ChainPosition - 1 ] != null ) {
			GuiManager.ErrorMessage( "An object wants to have the same position in a discovery chain as another object: " + def.Name + ". Fix this error in Object Definition data!" );
			return;
		}

		Chain[ def.ChainPosition - 1 ] = def;
		ChainSize++;
	}
}
