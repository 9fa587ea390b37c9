/*
 * Grows an object's scale while Pressed or Hovered keeps being called each frame and shrinks it
 * back once the calls stop. Each call resets a frame counter; Update starts shrinking after more
 * than three frames without one, and the component disables itself on reaching the original scale,
 * which stops Update until the next Pressed or Hovered turns it back on.
 */
using System;
using UnityEngine;

public class GameObjectTouchScale : MonoBehaviour
{
    private const float scalePerSecond = 2f;
    public float maxScaleAddPressed = .35f;
    public float maxScaleAddHovered = .16f;
    /// <summary>
    /// Captured in Awake, so the growth cap and the shrink floor are always measured from the scale
    /// at load.
    /// </summary>
    private Vector3 m_originalScale;

    private int m_framesWithNoIncrease;

    void Awake()
    {
        m_originalScale = transform.localScale;
    }

    public void Pressed()
    {
        if (!enabled)
        {
            enabled = true;
        }

        IncreaseScale(maxScaleAddPressed);
    }

    public void Hovered()
    {
        if (!enabled)
        {
            enabled = true;
        }

        IncreaseScale(maxScaleAddHovered);
    }

    private void IncreaseScale(float maxScaleIncrease)
    {
        // At 60 frames per second this adds about 0.033 per axis per call, so the hovered cap of
        // 0.16 is reached in about five calls.
        float scaleAmount = Time.deltaTime * scalePerSecond;

        float x = transform.localScale.x + scaleAmount;
        float y = transform.localScale.y + scaleAmount;
        float z = transform.localScale.z + scaleAmount;

        if(x > m_originalScale.x + (maxScaleIncrease))
        {
            x = m_originalScale.x + (maxScaleIncrease);
        }
        if(y > m_originalScale.y + (maxScaleIncrease))
        {
            y = m_originalScale.y + (maxScaleIncrease);
        }
        if(z > m_originalScale.z + (maxScaleIncrease))
        {
            z = m_originalScale.z + (maxScaleIncrease);
        }

        transform.localScale = new Vector3(x, y, z);
        m_framesWithNoIncrease = 0;
    }

    private void DecreaseScale()
    {
        float scaleAmount = Time.deltaTime * scalePerSecond;

        float x = transform.localScale.x - scaleAmount;
        float y = transform.localScale.y - scaleAmount;
        float z = transform.localScale.z - scaleAmount;

        if(x < m_originalScale.x)
        {
            x = m_originalScale.x;
        }
        if(y < m_originalScale.y)
        {
            y = m_originalScale.y;
        }
        if(z < m_originalScale.z)
        {
            z = m_originalScale.z;
        }

        transform.localScale = new Vector3(x, y, z);

        // Exact equality holds here because each axis was clamped to exactly the original value.
        if (transform.localScale.Equals(m_originalScale))
        {
            enabled = false;
        }
    }

    void Update()
    {
        m_framesWithNoIncrease++;
        if (m_framesWithNoIncrease > 3)
        {
            DecreaseScale();
        }
    }
}
