using UnityEngine;

// Something dragons work on (a monument): it needs so much work, and is done once that much has been put in.
public class WorkableOn : MonoBehaviour
{
    private float m_workNeeded;
    private float m_workDone;

    public bool Done { get { return m_workNeeded > 0f && m_workDone >= m_workNeeded; } }

    public void Init(float workNeeded)
    {
        m_workNeeded = workNeeded;
    }

    public void AddWork(float work)
    {
        m_workDone += work;
    }
}
