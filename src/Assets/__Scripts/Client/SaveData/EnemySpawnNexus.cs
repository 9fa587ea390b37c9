using UnityEngine;

// A zomblin lair on the board: it holds the kind of zomblin it lets out, and lets it out once.
public class EnemySpawnNexus : MonoBehaviour {
    public string m_enemyPrefabName;
    private bool m_spawned;

    public bool CanSpawn { get { return !m_spawned && !string.IsNullOrEmpty(m_enemyPrefabName); } }

    public void InitZomblinType_NoPositionChange(string enemyPrefabName) {
        m_enemyPrefabName = enemyPrefabName;
        m_spawned = false;
    }

    public DrawnObject SpawnEnemy() {
        if (!CanSpawn)
            return null;
        m_spawned = true;
        DrawnObject owner = GetComponent<DrawnObject>();
        return DrawnObject.CreateAtPointAndSwoopToFreeCell(m_enemyPrefabName, owner.Position2D);
    }

    public SaveData_EnemyNexus GetSaveDataObject() {
        SaveData_EnemyNexus data = new SaveData_EnemyNexus();
        data.m_enemyPrefabName = m_enemyPrefabName;
        data.m_spawned = m_spawned;
        return data;
    }

    public void InitFromSaveData(SaveData_EnemyNexus data) {
        m_enemyPrefabName = data.m_enemyPrefabName;
        m_spawned = data.m_spawned;
    }
}
