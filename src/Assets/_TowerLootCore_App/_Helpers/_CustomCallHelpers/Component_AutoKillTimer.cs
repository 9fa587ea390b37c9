using UnityEngine;

/// <summary>
/// Destroys its GameObject after a number of seconds (left-over effects).
/// </summary>
public class Component_AutoKillTimer : MonoBehaviour
{
    private Timer m_timer;

    public void Init(float seconds)
    {
        m_timer = new Timer(seconds);
    }

    private void Update()
    {
        if (m_timer == null)
            return;

        m_timer.Update(Time.deltaTime);
        if (m_timer.Done)
        {
            m_timer = null;
            Destroy(gameObject);
        }
    }
}
