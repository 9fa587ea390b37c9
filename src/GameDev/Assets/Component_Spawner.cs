/*
 * Spawns loot near a DrawnObject at intervals, following its SpawnBehaviorDefinition. Init must
 * run before Start, which picks a random countdown and may attach a progress meter. Each Update
 * counts down while the game is unpaused, in a level or home, outside score-puzzle event areas,
 * and while the object can spawn. At zero, TrySpawn drops a random number of items and resets the
 * timer. Limited spawners lose a charge per successful pulse and disable themselves once none are
 * left.
 */
using UnityEngine;

public class Component_Spawner : MonoBehaviour
{
	public SpawnBehaviorDefinition m_spawnDef;

	private DrawnObject m_drawnObject;

	private float m_timeToNextSpawn;
	private float m_initialTimeToNextSpawn;
	
	private Component_ProgressMeter m_progressMeter;

	public void Init(DrawnObject drawnObject)
	{
		m_drawnObject = drawnObject;
		m_spawnDef = drawnObject.Definition.SpawnDefinition;
	}

	// Use this for initialization
	void Start ()
	{
		ResetSpawnTimer();
		
		TryAddProgressMeter();
	}

	private void ResetSpawnTimer()
	{
		m_timeToNextSpawn = m_spawnDef.SpawnPulseSecondsRange.Random();
		// Kept so the meter can show what fraction of the current pulse has passed.
		m_initialTimeToNextSpawn = m_timeToNextSpawn;
	}

	private void TryAddProgressMeter()
	{
		// spawn progress meters only show up on levels/home; not on the map
		if(!Game.InLevelOrHome)
		{
			return;
		}

		if(m_spawnDef.ShowProgressBar)
		{
			if(m_drawnObject.HasProgressMeter)
			{
				GuiManager.ErrorMessage("Trying to attach a Spawner Progress Meter to an object that already has a progress meter.");
				return;
			}

			m_progressMeter = m_drawnObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_Emit", false, 0f, null);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Game.IsSimulationPaused() ||
		   !Game.InLevelOrHome)
		{
			return;
		}

		if(Game.InAnEventArea_Type2_ScorePuzzle)
		{
			return;
		}

		if(!m_spawnDef.HasInfiniteSpawns &&
		   m_drawnObject.m_spawnChargesLeft <= 0)
		{
			// Disabling stops Update altogether, so the charge count is not checked again.
			enabled = false;
            return;
		}

		if(!m_drawnObject.CanSpawnObjectsRightNow())
		{
			return;
		}

		m_timeToNextSpawn -= Time.deltaTime;
		if(m_timeToNextSpawn <= 0)
		{
			TrySpawn();
		}
		
		UpdateSpawnProgressMeter();
	}
	
	private void UpdateSpawnProgressMeter()
	{
		if(m_progressMeter == null)
		{
			return;
		}
		
		// For example, with 10 seconds picked and 4 left, the bar shows (10 − 4) / 10 = 0.6.
		float desiredValue = (m_initialTimeToNextSpawn - m_timeToNextSpawn) / m_initialTimeToNextSpawn;
		if(Mathf.Approximately(m_progressMeter.ProgressBarSlider.value, desiredValue) == false)
		{
			m_progressMeter.ProgressBarSlider.value = desiredValue;
		}
	}

	private void TrySpawn()
	{
		int spawnCountThisPulse = m_spawnDef.SpawnCountPerPulse.Random();
		
		// proceed to spawn things until we either...
		// - spawned as much as we were going to
		// - fail at spawning, in which case no point in continuing
		bool spawnedSomething = false;
		// A charge is spent and the animation played only when the loop's last attempt succeeded;
		// a count of zero spends nothing.
		for(int i = 0; i < spawnCountThisPulse; i++)
		{
			spawnedSomething = SpawnSomething();
			if(!spawnedSomething)
			{
				break;
			}
		}
		
		if(spawnedSomething)
		{
			ObjectAnim.PlaySpawnedSomething(m_drawnObject);
			
			if(m_spawnDef.HasInfiniteSpawns == false)
			{
				m_drawnObject.m_spawnChargesLeft--;
			}
		}

		// The timer resets whether or not anything spawned, so a blocked drop waits a full new
		// pulse.
		ResetSpawnTimer();
	}

	private bool SpawnSomething()
	{
		if(m_spawnDef.SpawnNearby_LootTable == null)
		{
			return false;
		}

		DrawnObject spawnedObject = m_spawnDef.SpawnNearby_LootTable.TryDropWithinRadius(m_drawnObject, m_spawnDef.SpawnRadius, !m_spawnDef.SuppressSpawnSwoop);

	    if (spawnedObject != null)
	    {
            if (m_spawnDef.SFX_SpawnItem != null)
            {
                Singleton<AudioManager>.Instance.PlayAt(m_spawnDef.SFX_SpawnItem, spawnedObject.gameObject);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_ObjectGrowsOrMiscAppears, spawnedObject.gameObject);
            }
        }

        return spawnedObject != null;
	}
}
