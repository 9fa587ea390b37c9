using UnityEngine;

/// <summary>
/// The level loot chest on the world map; fx is its glow, removed when the chest flies to the UI.
/// </summary>
public class Component_LevelLootChest_InWorld : MonoBehaviour
{
	public GameObject fx;
}
