/// <summary>
/// Enum positions give the integer keys for wallet amounts and their caps; reordering them changes
/// stored keys.
/// </summary>
public class SyncData_Wallet : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_Wallet () : base() {}

  public enum Keys {
    emblems,
    premium,
    stone,
    energy,
    cap_emblems,
    cap_stone,
    cap_premium,
    cap_energy
  }
}
