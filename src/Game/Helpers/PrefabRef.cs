using UnityEngine;

/// <summary>
/// A prefab named in the data, loaded the first time it is asked for.
/// </summary>
public class PrefabRef
{
    private string _prefabName;
    private GameObject _prefab;

    public PrefabRef(string prefabName)
    {
        _prefabName = prefabName;
    }

    public string Name
    {
        get { return _prefabName; }
    }

    public GameObject Prefab
    {
        get
        {
            if (_prefab == null && !string.IsNullOrEmpty(_prefabName))
            {
                _prefab = PrefabDB.GetPrefab(_prefabName);
            }

            return _prefab;
        }
    }
}
