/*
 * Saves the object's starting local scale in Start, then in each LateUpdate sets the scale to that
 * base times the camera's zoom counteraction factor; SetNewScale replaces the base.
 */
using UnityEngine;

public class Component_MaintainScale : MonoBehaviour
{
    private Vector3 m_originalScale;

    void Start ()
    {
        m_originalScale = transform.localScale;
    }

    void LateUpdate ()
    {
        transform.localScale = m_originalScale * CameraManager.Instance.ZoomCounteractionScale;
    }

    public void SetNewScale(Vector3 newScale)
    {
        m_originalScale = newScale;
    }
}
