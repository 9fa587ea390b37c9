using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A particle that flies to an enemy or to a dead cell that needs healing, then damages or heals
/// it. When no target is left, its strength is paid out as points.
/// </summary>
public class Component_LifeParticle : MonoBehaviour
{
    public const int k_numTargetsToChooseFrom = 3;

    Cell m_targetTile;
    Enemy m_targetEnemy;
    bool m_die = false; //True if this life particle is being killed.

    DrawnObject m_drawnObject;
    Component_BurstToTarget m_componentBurstToTarget;

    void Start()
    {
        m_drawnObject = GetComponent<DrawnObject>();
        m_componentBurstToTarget = GetComponent<Component_BurstToTarget>();
        if (m_componentBurstToTarget == null)
        {
            GuiManager.ErrorMessage("Life particle created with no Burst to Target component." );
            m_drawnObject.DestroyDrawnObject(DeathReasonID.Error);
        }

        ChooseNewTarget();
        if (HasValidTarget == true )
            m_componentBurstToTarget.Init(TargetGameObject, transform.position);
        else
            Destroy(m_componentBurstToTarget);
    }

    //Choose a dark cell or an enemy to fly towards.
    void ChooseNewTarget()
    {
        //--Look through both types, trying to pick one.
        if (Globals.CoinFlip() == true)
        {
            //--Flip between enemy and dead tile first.
            ChooseNewTarget_Enemy();

            // The other target type is searched only when the first choice fails verification.
            if (VerifyEnemyTarget() == false)
                ChooseNewTarget_Tile();
        }
        else
        {
            //--Dark tile first.
            ChooseNewTarget_Tile();

            if (VerifyTileTarget() == false)
                ChooseNewTarget_Enemy();
        }

        //--Start moving, if possible
        if (HasValidTarget == true)
            m_componentBurstToTarget.SetNewTarget(TargetGameObject);
        else //Nothing to move towards. End the particle. This was the last one.
        {
            // No enemy or healable cell remains, so the particle ends and its strength is given as
            // level points instead.
            KillSelf();
            DropPoints();
        }
    }

    void ChooseNewTarget_Enemy()
    {
        m_targetEnemy = Enemy.GetEnemyWithLeastLife();  //This function already verifies the enemy.
    }

    void ChooseNewTarget_Tile()
    {
        //--A list of the closest Cells
        List<Cell> cells = Singleton<Board>.Instance.GetDeadCellsClosestTo(m_drawnObject.Position2D, 
            numToFind: k_numTargetsToChooseFrom, 
            deadSearchType: DeadCellSearchID.NeedsHealing);

        // m_targetTile stays unchanged here. Callers only reach this when it is null or no longer
        // valid.
        if (cells == null || cells.Count == 0)
            return;

        //--Find a favorable length
        Dictionary<Cell, float> weightedChoices = new Dictionary<Cell, float>();
        float maxDist = 0;
        foreach (Cell cell in cells)
        {
            float dist = Vector2.Distance(m_drawnObject.Position2D, cell.Center);
            if (dist > maxDist)
                maxDist = dist;
        }
        // Adding 1 keeps the farthest cell's weight above zero. For example, distances 2, 4 and 5
        // give maxDist 6 and weights 4, 2 and 1 before the dead level division.
        maxDist += 1;

        //--Populate the weighted list, where closer items have a higher weight
        foreach (Cell cell in cells)
        {
            float dist = Vector2.Distance(m_drawnObject.Position2D, cell.Center);
            float weight = maxDist - dist;
            int deadLevel = cell.DeathComponent.DeadLevel.Level;
            if (deadLevel > 0)
                weight /= (Mathf.Pow(deadLevel, 2)); //Harder/darker tiles get less of a score.

            weightedChoices.Add(cell, weight);
        }

        //--Randomly choose a Cell based on the chances
        m_targetTile = Globals.RandomElementWeighted<Cell>(weightedChoices);
    }

    //--Used when the particle cannot find a target to attack. Drop the particle's points as point items.
    void DropPoints()
    {
        int points = (int)m_drawnObject.Strength;
        FloatingText.CreateObjectMatchedPointsText(points, Singleton<FloatingTextManager>.Instance.PointsAmountPrefabs[0], m_drawnObject);
        Game.Instance.CurrentLevel.UpdatePointsCount(points);
    }

    void Update()
    {
        // Once it is dying, the particle no longer searches or hits while it fades out.
        if (m_die == true)
            return;

        //--Look for a new target to move towards if needed.
        CheckForNewTargets();

        //--Check to see if the target has been reached.
        if (CheckIfTargetReached() == true)
            HitTarget();
    }

    //--Scan for having reached the target by either the agent, or by proximity as backup.
    bool CheckIfTargetReached()
    {
        //--Trust the burst component?
        if (m_componentBurstToTarget.ReachedTarget() == true)
            return true;

        //--Check the target's intersection
        if (VerifyEnemyTarget() == true)
        {
            // This is a backup to the burst component: touching the enemy counts as reaching it.
            if (m_drawnObject.Intersects(m_targetEnemy) == true)
                return true;
        }
        else if (VerifyTileTarget() == true)
        {
            // For tiles, the root's world position must lie inside the cell.
            return m_targetTile.ContainsPoint(m_drawnObject.Root.transform.position);
        }

        return false;
    }

    //Look for new targets, choose one if needed.
    void CheckForNewTargets()
    {
        if (VerifyTileTarget() == false && VerifyEnemyTarget() == false)
            ChooseNewTarget();
    }

    //--Determine if the tile chosen meets the requirements to continue to be a valid target.
    bool VerifyTileTarget()
    {
        if (m_targetTile == null)
            return false;

        Component_FilledWithDeath component = m_targetTile.GetComponent<Component_FilledWithDeath>();
        if (component == null || component.NeedsMoreHealing == false)
            return false;

        return true;
    }

    //--Determine if the enemy chosen meets the requirements to continue to be a valid target.
    bool VerifyEnemyTarget()
    {
        // A dead or killed enemy is cleared here, so later checks fall through to the tile target.
        if (m_targetEnemy == null || m_targetEnemy.Verify() == false || m_targetEnemy.Killed == true)
        {
            m_targetEnemy = null;
            return false;
        }
        return true;
    }

    void HitTarget()
    {
        Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_Bundle_LifeParticleHit, 
            BundlePlayTypeID.Random, transform.position, 1f);

        // The enemy takes priority when both are valid. Only one target is hit, and then the
        // particle dies.
        if (VerifyEnemyTarget() == true)
        {
            HitTarget_Enemy();
            KillSelf();
        }
        else if (VerifyTileTarget() == true)
        {
            HitTarget_Tile();
            KillSelf();
        }
    }

    //Set the particle to dying. It will fade out.
    void KillSelf()
    {
        // If DrawnObject refuses the dying state, the object is destroyed outright. m_die is set
        // either way so Update stops.
        bool success = m_drawnObject.TrySetToSetToDying(DeathReasonID.ReachedTarget);
        if (success == false)
        {
            GuiManager.ErrorMessage("Tried to set a life particle to dying, but it was not allowed by DrawnObject.");
            m_drawnObject.DestroyDrawnObject(DeathReasonID.ReachedTarget);
        }

        m_die = true;
    }

    void HitTarget_Enemy()
    {
        //Do the effect at the point of contact
        Globals.CreateFromPrefabAt("ParticleRoot_LifeParticleHitEnemy", m_targetEnemy.DrawnObjectPosition);
        ObjectAnim.PlayObjectHitByProjectile(m_targetEnemy);

        m_targetEnemy.DoDamage(m_drawnObject.Strength);
    }

    void HitTarget_Tile()
    {
        Component_FilledWithDeath component = m_targetTile.GetComponent<Component_FilledWithDeath>();
        if (component == null)
            return;

        component.HitByLifeParticle(m_drawnObject.Strength, m_drawnObject.Definition.ItemLevel);
    }

    bool HasValidTarget
    {
        get
        {
            // Verifying can clear m_targetEnemy as a side effect.
            return (VerifyEnemyTarget() || VerifyTileTarget());
        }
    }

    GameObject TargetGameObject
    {
        get
        {
            if (VerifyEnemyTarget() == true)
                return m_targetEnemy.gameObject;
            else if (VerifyTileTarget() == true)
                return m_targetTile.gameObject;

            return null;
        }
    }
}
