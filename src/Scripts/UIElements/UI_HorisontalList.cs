using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

public class UI_HorisontalList : MonoBehaviour
{
	public GameObject Prefab;
		
	public float Offset = 10f;
	public float Gap = 10f;

	private readonly List<GameObject> _items = new List<GameObject>();

	public void SetData(List<object> value)
    {
		while (_items.Count > value.Count)
		{
			Destroy(_items.PopLast());
		}

		for (int i = 0; i < value.Count; i++)
		{
			while (i >= _items.Count)
			{
				_items.Add(CreateElement());
			}

		    GameObject item = _items[i];

            if (item == null)
            {
                continue;
            }

		    foreach (var component in item.GetComponents(typeof(IListData)))
		    {
		        var data = (IListData)component;
                data.SetData(value[i]);
		    }
		}
    }

	private GameObject CreateElement()
	{
		var newItem = Instantiate(Prefab, transform);

		newItem.layer = gameObject.layer;

		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = new Vector3(Offset + Gap * _items.Count, 0, 0);

		return newItem;
	}
}
