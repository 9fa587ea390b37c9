// Stand-in for NGUI's NGUITools helpers: children made under a parent, destroying, activation, screen size.
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

    // A copy of the prefab under the parent, at its origin, on the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.SetParent(null);
        Object.Destroy(obj);
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    // The corners of what the camera sees, in world space: bottom-left, top-left, top-right, bottom-right.
    public static Vector3[] GetWorldCorners(Camera cam)
    {
        return new[]
        {
            cam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)),
            cam.ScreenToWorldPoint(new Vector3(0f, Screen.height, 0f)),
            cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)),
            cam.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)),
        };
    }
}
