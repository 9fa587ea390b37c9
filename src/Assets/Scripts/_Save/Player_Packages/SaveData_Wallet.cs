/*
 * A wallet save record holding four currency amounts, each with a matching cap. Export copies all
 * eight fields into a SyncData_Wallet, using the names of its Keys enum as the keys, and Import
 * reads them back with the same keys, so the two methods must change together. Write and Read have
 * empty bodies, so this type's data moves only through Export and Import.
 */
using UnityEngine;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons;

public class SaveData_Wallet : IBinarySerialization, ISyncObject
{
	#region Serialized Fields
	public int m_emblems;
	public int m_stone;
	public int m_premium;
	public int m_energy;

	public int m_cap_emblems;
	public int m_cap_stone;
	public int m_cap_premium;
	public int m_cap_energy;
	#endregion
    #region Methods

    // Export
    public GGSyncObject Export()
    {
		SyncData_Wallet syncData = new SyncData_Wallet();
		// Each key is the enum member's name from ToString, so renaming a Keys member changes the
		// stored key, and Import must use that same member.
		syncData.SetValue(SyncData_Wallet.Keys.emblems.ToString(), m_emblems);
		syncData.SetValue(SyncData_Wallet.Keys.stone.ToString(), m_stone);
		syncData.SetValue(SyncData_Wallet.Keys.premium.ToString(), m_premium);
		syncData.SetValue(SyncData_Wallet.Keys.energy.ToString(), m_energy);
		syncData.SetValue(SyncData_Wallet.Keys.cap_emblems.ToString(), m_cap_emblems);
		syncData.SetValue(SyncData_Wallet.Keys.cap_stone.ToString(), m_cap_stone);
		syncData.SetValue(SyncData_Wallet.Keys.cap_premium.ToString(), m_cap_premium);
		syncData.SetValue(SyncData_Wallet.Keys.cap_energy.ToString(), m_cap_energy);

		return syncData;
	}
	// Import
	public void Import(GGSyncObject syncData)
	{
		m_emblems = syncData.GetInt(SyncData_Wallet.Keys.emblems.ToString());
		m_stone = syncData.GetInt(SyncData_Wallet.Keys.stone.ToString());
		m_premium = syncData.GetInt(SyncData_Wallet.Keys.premium.ToString());
		m_energy = syncData.GetInt(SyncData_Wallet.Keys.energy.ToString());
		m_cap_emblems = syncData.GetInt(SyncData_Wallet.Keys.cap_emblems.ToString());
		m_cap_stone = syncData.GetInt(SyncData_Wallet.Keys.cap_stone.ToString());
		m_cap_premium = syncData.GetInt(SyncData_Wallet.Keys.cap_premium.ToString());
		m_cap_energy = syncData.GetInt(SyncData_Wallet.Keys.cap_energy.ToString());
	}

    public void Write(GGBinaryWriter w)
	{

    }

    public void Read(GGBinaryReader r)
	{

    }
	#endregion
}
