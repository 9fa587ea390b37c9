using UnityEngine;

// Bursts out in a random direction, then homes in on its target, speeding up as it goes.
public class Component_BurstToTarget : MonoBehaviour
{
    const float k_burstSpeed = 4f;
    const float k_acceleration = 12f;
    const float k_reachedDistance = 0.1f;

    GameObject m_target;
    Vector3 m_velocity;
    float m_speed;

    public void Init(GameObject target, Vector3 startPosition)
    {
        transform.position = startPosition;
        m_velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized * k_burstSpeed;
        m_speed = 0f;
        SetNewTarget(target);
    }

    public void SetNewTarget(GameObject target)
    {
        m_target = target;
    }

    public bool ReachedTarget()
    {
        if (m_target == null)
            return false;
        Vector3 offset = m_target.transform.position - transform.position;
        offset.z = 0f;
        return offset.magnitude <= k_reachedDistance;
    }

    void Update()
    {
        if (m_target == null || ReachedTarget())
            return;

        Vector3 toTarget = m_target.transform.position - transform.position;
        toTarget.z = 0f;
        m_speed += k_acceleration * Time.deltaTime;
        m_velocity = Vector3.Lerp(m_velocity, toTarget.normalized * m_speed, Mathf.Clamp01(Time.deltaTime * 4f));
        Vector3 step = m_velocity * Time.deltaTime;
        if (step.magnitude >= toTarget.magnitude)
            step = toTarget;
        transform.position += step;
    }
}
