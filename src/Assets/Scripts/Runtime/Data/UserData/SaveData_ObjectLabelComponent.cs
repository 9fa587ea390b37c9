/*
 * Holds one label string and moves it between a versioned binary stream (Write/Read) and a
 * GGSyncObject entry under the LabelText key (Export/Import).
 */
using BrataRen.MergeDragons;

public class SaveData_ObjectLabelComponent : ISyncObject
{
	public const int Format = 1;

	public string m_labelText;

	public SaveData_ObjectLabelComponent()
	{
	}

	public SaveData_ObjectLabelComponent( GGBinaryReader r )
	{
		Read( r );
	}

	public SaveData_ObjectLabelComponent( SyncData_ObjectLabelComponent syncData )
	{
		Import( syncData );
	}

	public GGSyncObject Export()
	{
		GGSyncObject myData = new GGSyncObject();

		myData.SetValue( (int)SyncData_ObjectLabelComponent.Keys.LabelText, m_labelText );

		return myData;
	}

	public void Import( GGSyncObject syncData )
	{
		m_labelText = syncData.GetString( (int)SyncData_ObjectLabelComponent.Keys.LabelText );
	}

	public void Write( GGBinaryWriter w )
	{
		w.Write( Format );

		w.Write( m_labelText );
	}

	public void Read( GGBinaryReader r )
	{
		int format = r.Read<int>();

		// For a format below 1 nothing further is read, and m_labelText keeps its previous value.
		if ( format >= 1 )
		{
			m_labelText = r.Read<string>();
		}
	}
}
