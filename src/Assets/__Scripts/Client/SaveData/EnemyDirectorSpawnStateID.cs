public enum EnemyDirectorSpawnStateID
{
}
