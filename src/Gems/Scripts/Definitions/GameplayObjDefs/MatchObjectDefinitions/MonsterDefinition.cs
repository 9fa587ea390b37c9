/// <summary>
/// The definition of a dragon: an object row of Type "Monster", completed by its row in the monster data table.
/// </summary>
public class MonsterDefinition : BeingDefinition
{
	private const string k_DataResourceFileName = "_Data_Monsters";

	public MonsterTypeID MonsterType = MonsterTypeID.NONE;
	public int WorkCapacity;

	public MonsterDefinition( ExcelRow row ) : base( row )
	{
	}

	public static void LoadMonsterDefs()
	{
		ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );
		foreach ( ExcelRow row in db.Rows )
		{
			string prefabName = row["Prefab Name"].String();
			if ( prefabName == string.Empty )
				continue;

			MonsterDefinition def = MatchObjectDefinition.Definitions.ContainsKey( prefabName ) ? MatchObjectDefinition.Definitions[prefabName] as MonsterDefinition : null;
			if ( def == null )
			{
				GuiManager.ErrorMessage( "Monster data names " + prefabName + ", which is not an object definition of Type Monster." );
				continue;
			}

			def.MonsterType = row["Monster Type"].Enum<MonsterTypeID>();
			def.WorkCapacity = row["Work Capacity"].Int32();
		}
	}
}
