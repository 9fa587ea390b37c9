using System.Collections.Generic;

/// <summary>
/// Bag of objects randomly sorted when picking.
/// </summary>
public class ChanceBag<T>
{
	//  Public Methods  ________________________________________________

	/// <summary>
	/// Constructor with 1 object.
	/// </summary>
	public ChanceBag( T item1, float weight1 )
	{
		Add( item1, weight1 );
	}

	/// <summary>
	/// Constructor with 2 objects.
	/// </summary>
	public ChanceBag( T item1, float weight1, T item2, float weight2 )
	{
		Add( item1, weight1 );
		Add( item2, weight2 );
	}

	/// <summary>
	/// Constructor with 3 objects.
	/// </summary>
	public ChanceBag( T item1, float weight1, T item2, float weight2, T item3, float weight3 )
	{
		Add( item1, weight1 );
		Add( item2, weight2 );
		Add( item3, weight3 );
	}

	/// <summary>
	/// Constructor with 4 objects.
	/// </summary>
	public ChanceBag( T item1, float weight1, T item2, float weight2, T item3, float weight3, T item4, float weight4 )
	{
		Add( item1, weight1 );
		Add( item2, weight2 );
		Add( item3, weight3 );
		Add( item4, weight4 );
	}

	/// <summary>
	/// Constructor with 5 objects.
	/// </summary>
	public ChanceBag( T item1, float weight1, T item2, float weight2, T item3, float weight3, T item4, float weight4, T item5, float weight5 )
	{
		Add( item1, weight1 );
		Add( item2, weight2 );
		Add( item3, weight3 );
		Add( item4, weight4 );
		Add( item5, weight5 );
	}

	/// <summary>
	/// Constructor for existing CBP pairs (item+weight).
	/// </summary>
	public ChanceBag( params ChanceBagPair<T>[] pairs )
	{
		// Each pair is copied into a new one, so the passed instances are never stored and cannot
		// be given to Remove.
		foreach( ChanceBagPair<T> pair in pairs )
		{
			Add( pair.Item, pair.Weight );
		}
	}

	public int Count
	{
		get
		{
			return m_items.Count;
		}
	}

	public bool HasElements
	{
		get
		{
			return m_items.Count > 0;
		}
	}

	/// <summary>
	/// m_totalWeight must equal the sum of all weights; changing Weight on a stored pair later
	/// leaves the total stale.
	/// </summary>
	public void Add( T item, float weight )
	{
		m_items.Add( new ChanceBagPair<T>( item, weight ) );
		m_totalWeight += weight;
	}

	/// <summary>
	/// Removal matches by reference, so pass the same instance RandomPair returned.
	/// </summary>
	public void Remove( ChanceBagPair<T> pair )
	{
		m_items.Remove( pair );
		m_totalWeight -= pair.Weight;
	}

	public T Random()
	{
		ChanceBagPair<T> pair = RandomPair();

		// Wasn't returning anything, so let's return null or default.
		if( pair == null )
		{
			return default(T);
		}

		return pair.Item;
	}

	/// <summary>
	/// Walks the running sum of weights until it reaches rand, so each pair wins with chance
	/// weight/total. With weights 1 and 3 the total is 4; a rand of 2.5 passes 1 and stops at 4,
	/// picking the second. Returns null on an empty bag or when rand ends above the last sum.
	/// </summary>
	public ChanceBagPair<T> RandomPair()
	{
		float rand = Globals.Random( 0, m_totalWeight );
		float sum = 0;

		foreach( ChanceBagPair<T> pair in m_items )
		{
			sum += pair.Weight;
			if( rand <= sum )
			{
				return pair;
			}
		}

		return null;
	}

	//  Private Members  ________________________________________________

	private float m_totalWeight;
	private List<ChanceBagPair<T>> m_items = new List<ChanceBagPair<T>>();
}

/// <summary>
/// Used to track items and weight in a Chance Bag.
/// </summary>
public class ChanceBagPair<T>
{
	public T Item;
	public float Weight;

	public ChanceBagPair( T item, float weight )
	{
		Item = item;
		Weight = weight;
	}
}
