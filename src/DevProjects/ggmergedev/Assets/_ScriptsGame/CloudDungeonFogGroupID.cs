// The fog groups of FogGroupID that belong to the cloud dungeon (matched by name).
public enum CloudDungeonFogGroupID
{
    CloudDungeon_1,
}
