// Stand-in for SRF.SRFGameObjectExtensions (SRDebugger's GameObject helpers).
using UnityEngine;

namespace SRF
{
    public static class SRFGameObjectExtensions
    {
        public static T GetComponentOrAdd<T>(this GameObject obj) where T : Component
        {
            T component = obj.GetComponent<T>();
            return component != null ? component : obj.AddComponent<T>();
        }

        public static void RemoveComponentsIfExists<T>(this GameObject obj) where T : Component
        {
            foreach (T component in obj.GetComponents<T>()) Object.Destroy(component);
        }
    }
}
