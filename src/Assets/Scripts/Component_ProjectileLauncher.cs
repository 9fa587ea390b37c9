using UnityEngine;

// Sits where an object's shots leave it: while the object lives it fires at the weakest enemy on the board.
public class Component_ProjectileLauncher : MonoBehaviour
{
    const float k_secondsBetweenShots = 2f;

    DrawnObject m_owner;
    bool m_shooting;
    float m_cooldown;

    public void Init(DrawnObject owner)
    {
        m_owner = owner;
        m_shooting = true;
        m_cooldown = k_secondsBetweenShots;
    }

    public void StopShooting()
    {
        m_shooting = false;
    }

    void Update()
    {
        if (!m_shooting || m_owner == null || m_owner.Dead)
            return;
        m_cooldown -= Time.deltaTime;
        if (m_cooldown > 0f)
            return;
        m_cooldown = k_secondsBetweenShots;

        Enemy target = Enemy.GetEnemyWithLeastLife();
        if (target == null)
            return;
        Globals.CreateFromPrefabAt("ParticleRoot_LifeParticleHitEnemy", target.DrawnObjectPosition);
        target.DoDamage(m_owner.Strength);
    }
}
