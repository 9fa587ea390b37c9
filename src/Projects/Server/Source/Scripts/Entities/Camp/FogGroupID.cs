public enum FogGroupID
{
	NONE,
	Fog_1,
	Fog_2,
	CloudDungeon_1,
}
