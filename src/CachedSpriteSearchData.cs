using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used with the Zen UI Find Sprite Editor for persistence of data between
/// playmode sessions (since the save data is cleared anytime something is
/// changed in editor code).
/// </summary>
public class CachedSpriteSearchData : ScriptableObject
{
	public List<CachedFindAtlas> data;
	public string timestamp;
}

/// <summary>
/// A container for data that can be serialized for Zen UI Find Sprite, 
/// </summary>
[System.Serializable]
public class CachedFindAtlas
{
	public string name;
	public List<CachedFindSprite> sprites;
}

/// <summary>
/// Serializable so it persists inside the CachedSpriteSearchData asset; field names act as keys, so
/// renaming one drops saved values.
/// </summary>
[System.Serializable]
public class CachedFindSprite
{
	public string name;
	public bool isOrphan;
	public List<GameObject> assets;
	public List<string> sceneObjects;
}
