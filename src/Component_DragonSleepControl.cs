using UnityEngine;

// The in-world wake/sleep control that floats above a dragon home.
public class Component_DragonSleepControl : MonoBehaviour
{
    public Vector3 PositionOffset;

    private Component_MonsterHome m_home;

    public void AttachTo(Component_MonsterHome home)
    {
        m_home = home;
        FollowHome();
    }

    private void LateUpdate()
    {
        if (m_home == null)
        {
            Destroy(gameObject);
            return;
        }
        FollowHome();
    }

    private void FollowHome()
    {
        transform.position = m_home.transform.position + PositionOffset;
    }
}
