using System.Collections.Generic;

// A zomblin: a DrawnObject with hit points that life particles and projectiles wear down until it dies.
public class Enemy : DrawnObject
{
    public static List<Enemy> Enemies = new List<Enemy>();

    protected override void Awake()
    {
        base.Awake();
        Enemies.Add(this);
    }

    public override void DestroyDrawnObject(DeathReasonID deathReason)
    {
        Enemies.Remove(this);
        base.DestroyDrawnObject(deathReason);
    }

    public static void Enemy_SceneChangeCleanup()
    {
        Enemies.Clear();
    }

    public void DoDamage(float damage)
    {
        if (Killed)
            return;
        HP -= damage;
        if (HP <= 0f)
        {
            Killed = true;
            TrySetToSetToDying(DeathReasonID.NoHPLeft);
            GoalManager.ZomblinKilled();
        }
    }

    public static Enemy GetEnemyWithLeastLife()
    {
        Enemy weakest = null;
        foreach (Enemy enemy in Enemies)
        {
            if (enemy == null || enemy.Killed || !enemy.Verify())
                continue;
            if (weakest == null || enemy.HP < weakest.HP)
                weakest = enemy;
        }
        return weakest;
    }
}
