/*
 * Marker component whose only behaviour is logging an error that names its game object on Awake.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_LifeAppointment : MonoBehaviour
    {
        void Awake()
        {
            Debug.LogError("Component_LifeAppointment is deprecated, gameObject=" + this.name);
        }
    }
}
