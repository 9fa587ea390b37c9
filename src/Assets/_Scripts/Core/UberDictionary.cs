using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A dictionary that carries its own name and its owner's, so that a bad look-up says which table it was.
public class UberDictionary<K, V> : IEnumerable<KeyValuePair<K, V>> {
	public Dictionary<K, V> m_dictionary = new Dictionary<K, V>();
	private string m_name;
	private string m_owner;

	public UberDictionary( string name, string owner ) {
		m_name = name;
		m_owner = owner;
	}

	public int Count { get { return m_dictionary.Count; } }
	public List<K> Keys { get { return new List<K>( m_dictionary.Keys ); } }
	public IEnumerable<V> Values { get { return m_dictionary.Values; } }

	public V this[K key] {
		get {
			V value;
			if ( !m_dictionary.TryGetValue( key, out value ) )
				Debug.LogError( "UberDictionary " + m_name + " (" + m_owner + ") has no key " + key );
			return value;
		}
		set { m_dictionary[key] = value; }
	}

	public void Add( K key, V value ) {
		if ( m_dictionary.ContainsKey( key ) )
			Debug.LogError( "UberDictionary " + m_name + " (" + m_owner + ") already has key " + key );
		m_dictionary[key] = value;
	}

	public bool ContainsKey( K key ) { return m_dictionary.ContainsKey( key ); }
	public bool TryGetValue( K key, out V value ) { return m_dictionary.TryGetValue( key, out value ); }
	public void Remove( K key ) { m_dictionary.Remove( key ); }
	public void Clear() { m_dictionary.Clear(); }

	public IEnumerator<KeyValuePair<K, V>> GetEnumerator() { return m_dictionary.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
