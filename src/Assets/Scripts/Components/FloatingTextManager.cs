using UnityEngine;

/// <summary>
/// Holds the prefabs FloatingText makes its points texts from (set in the scene; an empty slot makes a plain text).
/// </summary>
public class FloatingTextManager : Singleton<FloatingTextManager>
{
    public GameObject[] PointsAmountPrefabs = new GameObject[1];
}
