using UnityEngine;

// Shifts the book frame's shine a little as the device tilts, so the reflection seems to move.
public class GyroReflectionOffsetController : MonoBehaviour
{
    private const float k_maxOffset = 8f;

    private GameObject[] m_objects;
    private Vector3[] m_originalPositions;
    private bool m_enabled;

    public void InitTextures(GameObject[] objects)
    {
        m_objects = objects;
        m_originalPositions = new Vector3[objects.Length];
        for (int i = 0; i < objects.Length; i++)
            m_originalPositions[i] = objects[i].transform.localPosition;
    }

    public void EnableGyroscope()
    {
        m_enabled = true;
    }

    public void DisableGyroscope()
    {
        m_enabled = false;
        ApplyOffset(Vector3.zero);
    }

    private void Update()
    {
        if (m_enabled)
            ApplyOffset(new Vector3(Input.acceleration.x, Input.acceleration.y, 0f) * k_maxOffset);
    }

    private void ApplyOffset(Vector3 offset)
    {
        if (m_objects == null)
            return;
        for (int i = 0; i < m_objects.Length; i++)
        {
            if (m_objects[i] != null)
                m_objects[i].transform.localPosition = m_originalPositions[i] + offset;
        }
    }
}
