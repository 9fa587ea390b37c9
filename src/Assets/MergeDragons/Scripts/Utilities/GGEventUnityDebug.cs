/*
 * Destroys its own component on Awake; OnGUI is empty.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class GGEventUnityDebug : MonoBehaviour
{
    void Awake()
    {
        Destroy(this);
    }

    public void OnGUI()
    {
    }

}
