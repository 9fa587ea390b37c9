using UnityEngine;

/// <summary>
/// Loot that the wind blows into a level now and then, from the level data columns
/// "Wind Loot" (a loot table) and "Wind Loot Seconds" (the time between gusts, a range).
/// </summary>
public class WindLoot
{
    private LootTableRef m_lootRef;
    private RangeF m_secondsBetweenGusts;
    private float m_secondsToNextGust;

    public WindLoot(ExcelRow row)
    {
        m_lootRef = new LootTableRef((string)row["Wind Loot"]);
        m_secondsBetweenGusts = (RangeF)row["Wind Loot Seconds"];
        if (m_secondsBetweenGusts == null)
            m_secondsBetweenGusts = new RangeF(60f, 60f);
    }

    public void InitForNewLevel()
    {
        m_secondsToNextGust = m_secondsBetweenGusts.Random();
    }

    public void Update()
    {
        m_secondsToNextGust -= Time.deltaTime;
        if (m_secondsToNextGust > 0f)
            return;

        Gust();
        InitForNewLevel();
    }

    /// <summary>
    /// When every dragon of the camp has fallen asleep, the wind brings its loot at once.
    /// </summary>
    public void AllCampMonstersAsleep()
    {
        Gust();
        InitForNewLevel();
    }

    private void Gust()
    {
        LootTable loot = m_lootRef.LootTable;
        if (loot == null)
            return;

        DrawnObject.CreateInFreeCell(loot.DropPrefab(), null, false);
    }
}
